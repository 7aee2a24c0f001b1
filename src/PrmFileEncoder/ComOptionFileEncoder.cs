/*
 * Subclasses AdvancedEtherNet and changes only the configuration size it reports, fixed at 3046.
 */
using System.Net.NetworkInformation;
using AdvancedEthernetFileEncoder;

namespace PrmFileEncoder
{
    public class ComOptionFileEncoder : AdvancedEtherNet
    {
        protected override int SizeOfConfig { get { return 3046; } }

        public ComOptionFileEncoder()
        {
        }
    }
}
