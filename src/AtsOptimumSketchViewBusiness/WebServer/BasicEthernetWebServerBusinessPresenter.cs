/*
 * Uses the base web server presenter unchanged, except that the enable switch is read from
 * parameter EWEE.
 */
using CommonDtmPresenter.Ethernet.Settings;
namespace AtsOptimumSketchViewBusiness.WebServer
{
    public class BasicEthernetWebServerBusinessPresenter : WebServerBusinessPresenter
    {
        protected override string EnableWebParameter => "EWEE";
    }
}
