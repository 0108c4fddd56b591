/*
 * Informational page of the setup assistant. It always allows entry and takes no action when
 * activated or deactivated. Its title is read from the SETUP_PAGE_RECEIVERHINT resource.
 */
using System.Windows.Controls;
using Ixridor_1_1_1.pages;
using Ixridor_1_1_1.communication;
using Ixridor_1_1_1.communication.messages;
using Ixridor_1_1_1.component;
using Ixridor_1_1_1.util;

namespace Ixridor_1_1_1.pages.setupassistant
{
    public partial class ReceiverHint : UserControl, SetupAssistantPageInterface
    {
        private SetupAssistantFrame parentFrame;

        public ReceiverHint(SetupAssistantFrame parentFrame)
        {
            this.parentFrame = parentFrame;
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
        }

        public string getName()
        {
            return (string)FindResource("SETUP_PAGE_RECEIVERHINT");
        }

        public bool canEnter()
        {
            return true;
        }

        public void activated()
        {

        }

        public void deactivated()
        {
        
        }

    }
}
