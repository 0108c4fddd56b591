/*
 * Contract each setup assistant page implements for naming, entry checks and activation.
 */
namespace Ixridor_1_1_1.pages.setupassistant
{
    public interface SetupAssistantPageInterface
    {
        string getName();
        void activated();
        void deactivated();
        bool canEnter();
    }
}
