/*
 * Plain data models for exchanges with the remote service, with no behaviour beyond four role
 * flags derived from the user's account type. AuthModel carries the user returned by a login
 * check; a null User is read elsewhere as a refused login. Accounts nest through their own
 * Accounts lists. The DMA models group DMA entries under a name.
 */
using System;
using System.Collections.Generic;

namespace Valmebex.MicroPhocus.Foundation.TransferModels
{
    public class AuthModel
    {
        public UserModel User { get; set; }
        public List<AccountModel> Accounts { get; set; }
    }

    public class UserModel
    {
        public Guid Id { get; set; }
        public Guid CustomerId { get; set; }
        public string Username { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public int AccountType { get; set; }
        public bool ForcePassword { get; set; }
        public string Culture { get; set; }
        public Guid? RoleId { get; set; }
        public bool LockoutWarning { get; set; }
        public bool LockoutEnabled { get; set; }
        public List<AccountModel> Accounts { get; set; }
        /// <summary>
        /// UploadLoggers sends the Id of this account with each logger, so it must be set after a
        /// successful login.
        /// </summary>
        public AccountModel Selected { get; set; }
        /// <summary>
        /// Each flag tests one AccountType value: 2 is manager, 3 is super, 0 is standard and 4 is
        /// billing; any other value, such as 1, sets none of them.
        /// </summary>
        public bool IsManager { get { return this.AccountType == 2; } }
        public bool IsSuper { get { return this.AccountType == 3; } }
        public bool IsStandard { get { return this.AccountType == 0; } }
        public bool IsBilling { get { return this.AccountType == 4; } }
    }

    public class AccountModel
    {
        public Guid Id { get; set; }
        public Guid? ParentId { get; set; }
        public string Name { get; set; }
        public int AccountType { get; set; }
        public string AccountRef { get; set; }
        /// <summary>
        /// Each account holds its own list of child accounts, so accounts can nest to any depth.
        /// </summary>
        public List<AccountModel> Accounts { get; set; }
    }

    public class DMAModel
    {
        public string name { get; set; }
        public List<DMAItems> items { get; set; }
    }

    public class DMAItems
    {
        public string dma { get; set; }
        public string description { get; set; }
        public string postcode { get; set; }
        public string jobsite { get; set; }
    }
}
