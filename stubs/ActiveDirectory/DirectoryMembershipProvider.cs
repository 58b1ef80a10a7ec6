// Stand-in for the Active Directory membership provider: the directory is a text file of "login:password" lines,
// named by the provider's directoryFile setting (relative to the program's folder). Only GetUser and ValidateUser are served.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web.Security;

namespace ActiveDirectory
{
    public class DirectoryMembershipProvider : MembershipProvider
    {
        private string _directoryFile;

        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(name, config);
            _directoryFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, config["directoryFile"]);
        }

        /// <summary>
        /// Rereads the whole file on every call and compares passwords as stored plain text,
        /// whereas the Active Directory membership provider queries the directory server. A line
        /// without a colon is skipped.
        /// </summary>
        private string PasswordOf(string username)
        {
            return File.ReadAllLines(_directoryFile)
                .Select(line => line.Split(new[] { ':' }, 2))
                .Where(entry => entry.Length == 2 && string.Equals(entry[0], username, StringComparison.OrdinalIgnoreCase))
                .Select(entry => entry[1])
                .FirstOrDefault();
        }

        public override MembershipUser GetUser(string username, bool userIsOnline)
        {
            if (PasswordOf(username) == null) return null;
            // The provider user key is the login itself, and email and comment are null with every
            // date at MinValue. The Active Directory provider fills these from directory
            // attributes instead.
            return new MembershipUser(Name, username, username, null, null, null, true, false, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue);
        }

        public override bool ValidateUser(string username, string password)
        {
            var stored = PasswordOf(username);
            return stored != null && stored == password;
        }

        /// <summary>
        /// Every member from here on throws NotSupportedException. The Active Directory provider
        /// implements most of them, such as ChangePassword, CreateUser and FindUsersByName.
        /// </summary>
        public override string ApplicationName { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override bool EnablePasswordReset => throw new NotSupportedException();
        public override bool EnablePasswordRetrieval => throw new NotSupportedException();
        public override int MaxInvalidPasswordAttempts => throw new NotSupportedException();
        public override int MinRequiredNonAlphanumericCharacters => throw new NotSupportedException();
        public override int MinRequiredPasswordLength => throw new NotSupportedException();
        public override int PasswordAttemptWindow => throw new NotSupportedException();
        public override MembershipPasswordFormat PasswordFormat => throw new NotSupportedException();
        public override string PasswordStrengthRegularExpression => throw new NotSupportedException();
        public override bool RequiresQuestionAndAnswer => throw new NotSupportedException();
        public override bool RequiresUniqueEmail => throw new NotSupportedException();
        public override bool ChangePassword(string username, string oldPassword, string newPassword) => throw new NotSupportedException();
        public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer) => throw new NotSupportedException();
        public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status) => throw new NotSupportedException();
        public override bool DeleteUser(string username, bool deleteAllRelatedData) => throw new NotSupportedException();
        public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords) => throw new NotSupportedException();
        public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords) => throw new NotSupportedException();
        public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords) => throw new NotSupportedException();
        public override int GetNumberOfUsersOnline() => throw new NotSupportedException();
        public override string GetPassword(string username, string answer) => throw new NotSupportedException();
        public override MembershipUser GetUser(object providerUserKey, bool userIsOnline) => throw new NotSupportedException();
        public override string GetUserNameByEmail(string email) => throw new NotSupportedException();
        public override string ResetPassword(string username, string answer) => throw new NotSupportedException();
        public override bool UnlockUser(string userName) => throw new NotSupportedException();
        public override void UpdateUser(MembershipUser user) => throw new NotSupportedException();
    }
}
