// Stand-in for the Aurora host framework's Aurora.Common namespace: the page contract that tabs ask before
// they close.
namespace Aurora.Common
{
    public interface ITabContent
    {
        bool CanClose();
    }
}
