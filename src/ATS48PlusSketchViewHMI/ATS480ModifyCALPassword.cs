/*
 * Password-change dialog that builds the inherited layout, then sets its heading from the security
 * password-change resource string.
 */
using ATS48PlusSketchViewHMI.Properties;
using SecureCommunicationPanel.Dialogs;

namespace ATS48PlusSketchViewHMI
{
    public class ATS480ModifyCALPassword : ModifyCALPassword
    {
        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            SetAltivarLabelText(Resource.SecurityChangePasswordHeader);
        }
    }
}
