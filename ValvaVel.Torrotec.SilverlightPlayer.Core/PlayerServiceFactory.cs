/*
 * Creates the player web-service client with a basic HTTP binding. It uses transport security when
 * the application package itself was served over https and no security otherwise, and points the
 * client at the given service address.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService;
using System.Windows;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class PlayerServiceFactory
    {
        public static TorrotecPlayerServiceClient CreateClient(Uri uriService)
        {
            var security = Application.Current.Host.Source.Scheme == "https"
                ? BasicHttpSecurityMode.Transport
                : BasicHttpSecurityMode.None;
            var binding = new BasicHttpBinding(security);
            var address = new EndpointAddress(uriService.AbsoluteUri);                     
            var client = new TorrotecPlayerServiceClient(binding, address);
            return client;
        }
    }
}
