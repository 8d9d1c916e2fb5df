/*
 * Contract for loading a boost and flagging whether one is available.
 */
namespace Helium.App.Features
{
    public interface IBoost
    {
        void LoadBoost();
        bool BoostAvailable { get; set; }
    }
}
