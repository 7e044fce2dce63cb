/*
 * Holds the current account for the app. Load fetches it from the account repository and stores it
 * in a static field that every instance shares, so any AccountService returns whichever account
 * was loaded or set last.
 */
using System;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Models;
using Task = System.Threading.Tasks.Task;

namespace Soltanix.Mobile.Core.Services
{
    public class AccountService : IAccountService
    {
        private readonly IAccountRepository _accountRepository;
        private readonly ISettings _settings;
        private static Account _account;

        public AccountService(IAccountRepository accountRepository, ISettings settings)
        {
            _accountRepository = accountRepository;
            _settings = settings;
        }

	    public async Task Load()
	    {
            Account = await _accountRepository.Get();
	    }


	    public Account Account
        {
            get
            {
                // Reading before Load, or after null was assigned, throws
                // UnauthorizedAccessException with this class's name instead of returning null.
                if (_account == null)
                {
                    throw new UnauthorizedAccessException(GetType().Name + ":CurrentAccount - no account");
                }
                return _account;
            }
            set
            {
                if (value != _account)
                {
                    _account = value;
                }
            }
        }

        public static bool PremiumEnabled
        {
            // Static and fixed, so it returns true on every call.
            get { return true; }
        }
    }
}
