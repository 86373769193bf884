using DataModel;

namespace ZennoRio
{ 
	//This class is used by the UI to help fill the listview
	public class AccountAccessHelp
	{		
		public DataModel.AccountAccess _accountAccess;
		public string _name;
		public string _permissionString;

		public AccountAccessHelp(AccountAccess act, string name, string permissionString)
		{
			_name = name;
			_accountAccess = act;
			_permissionString = permissionString;
		}
	}

	//class to hold the service and help
	public class AccountHelperService
	{
		public DorteTro.IZennoRioDataCloudService _service;
		public AccountAccessHelp _accessHelp;

		public AccountHelperService(DorteTro.IZennoRioDataCloudService service, AccountAccessHelp accessHelp)
		{
			_service = service;
			_accessHelp = accessHelp;
		}
	}
}
