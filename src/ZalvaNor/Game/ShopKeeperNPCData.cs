/*
 * Data type for the shop keeper; it adds nothing to NPCDataBase.
 */
namespace ZalvaNor.Game {
	public class ShopKeeperNPCData : NPCDataBase {
	}
}
