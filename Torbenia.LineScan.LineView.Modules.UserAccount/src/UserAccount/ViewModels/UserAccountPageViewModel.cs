/*
 * Backs a user account page. It holds a user name, a single user name character and a password,
 * each raising change notifications through SetProperty, and it offers login and logout commands.
 */
using System.Diagnostics;
using Prism.Commands;
using Prism.Mvvm;

namespace Torbenia.LineScan.LineView.Modules.UserAccount.ViewModels
{
	public class UserAccountPageViewModel : BindableBase
	{
		public DelegateCommand LoginCommand { get; private set; }
		public DelegateCommand LogoutCommand { get; private set; }

		private string _userName = "";
		private char _userNameChar = 'a';
		private string _userPassword = "";


		public UserAccountPageViewModel()
		{
			LoginCommand = new DelegateCommand(Login);
			LogoutCommand = new DelegateCommand(LogOut);
		}

		public string UserName
		{ 
			get { return _userName; }
			set { SetProperty(ref _userName, value); }
		}

		public char UserNameChar
		{
			get { return _userNameChar; }
			set 
			{
				// Every assigned character is traced, including one equal to the current value,
				// because the trace runs before SetProperty compares the values and skips
				// unchanged ones.
				Trace.WriteLine("Username char:" +value.ToString());
				SetProperty(ref _userNameChar, value); 
			}
		}

		public string UserPassword
		{
			get { return _userPassword; }
			set { SetProperty(ref _userPassword, value); }
		}
		


		void Login()
		{
			
		}

		private void LogOut()
		{

		}

	}
} 
