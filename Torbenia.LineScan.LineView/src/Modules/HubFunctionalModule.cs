/*
 * Makes the hub functional page available to Prism region navigation. Nothing is shown until other
 * code navigates to it; then the container builds the page with its event aggregator, and the
 * page's view model with the sequencer, AWS, gRPC and report services.
 */
using Torbenia.LineScan.LineView.Modules.HubFunctional;

using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Services;
using Torbenia.LineScan.LineView.Core.TestSteps;
using Torbenia.LineScan.LineView.Core.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Prism.Events;


namespace Torbenia.LineScan.LineView.Modules
{
    /// <summary>
    /// Prism module for the hub functional page. The constructor only stores injected services;
    /// RegisterTypes makes the page a navigation target.
    /// </summary>
    public class HubFunctionalModule : IModule
    {
        G3lsReportService _g3lsReportService;
        private Core.IG3lsHubGrpcClients _grpcClients;
        AwsService _awsService;
        IEventAggregator _eventAggregator;
        private LogService _logService;

        public HubFunctionalModule(AwsService awsService, Core.G3lsReportService g3lsReportService, IEventAggregator eventAggregator, IG3lsHubGrpcClients grpcClients, Core.Services.LogService logService)
        {
            _grpcClients = grpcClients;            
            _g3lsReportService = g3lsReportService;
            _awsService = awsService;
            _eventAggregator = eventAggregator;
            _logService = logService;
        }
        
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // With no name given, the navigation key is the view's type name, HubFunctionalPage.
            containerRegistry.RegisterForNavigation<HubFunctionalPage>();
        }

        /// <summary>
        /// Left empty, so the page is not placed into any region at startup.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {           
        }
    }
}
