/*
 * Lifecycle base driven by Game. Init runs first, then Inited after all modules have run Init;
 * OnUpdate runs every frame and OnDestroy at teardown. All of them do nothing by default.
 */
namespace ZalvaNor.Game
{
    public abstract class GameModuleBase
    {
        public virtual void Init()
        {
        }

        // init after all module are init
        public virtual void Inited()
        {
        }

        public virtual void OnUpdate(float deltaTime)
        {
        }

        public virtual void OnDestroy()
        {
        }
    }
}
