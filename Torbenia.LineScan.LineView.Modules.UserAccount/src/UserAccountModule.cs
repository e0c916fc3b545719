/*
 * A Prism module that registers the user account page with the container for navigation, so
 * regions can navigate to it by its type name.
 */
using Torbenia.LineScan.LineView.Modules.UserAccount.Views;
using Prism.Ioc;
using Prism.Modularity;

namespace Torbenia.LineScan.LineView.Modules
{
	public class UserAccountModule : IModule
	{
		public void OnInitialized(IContainerProvider containerProvider)
		{
		}

		public void RegisterTypes(IContainerRegistry containerRegistry)
		{
			containerRegistry.RegisterForNavigation<UserAccountPage>();
		}
	}
}
