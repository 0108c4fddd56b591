namespace Ixridor_1_3_6.pages.setupassistant
{
    /// <summary>
    /// Declares a setup-assistant step with a name, activation hooks and an entry check.
    /// </summary>
    public interface SetupAssistantPageInterface
    {
        string getName();
        void activated();
        void deactivated(bool moveForward);
        bool canEnter();
    }
}
