/*
 * Holds one config row: an Id and its integer priority.
 */
namespace ConfigToolGenerator
{
	public class ActionPriority
	{
		public int Id; //Id
		public int priority; //状态优先级
	}
}
