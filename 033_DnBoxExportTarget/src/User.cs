/*
 * Identifies a user by email: the stored value is trimmed, and both equality and hashing use it.
 */
using System;

namespace DnBoxExportTarget
{
    [Serializable()]
    public class User : IEquatable<User>
    {
        private string email =string.Empty;  

         public string Name { get; set; }

        public string Email
        {

            get { return email; }
            // Null or empty input is ignored and the previous value is kept; "  abc " is stored as
            // "abc".
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    email = value.Trim();
                }

            }
        }

        /// <summary>
        /// Two users with empty emails count as equal; otherwise the comparison is ordinal and
        /// case-sensitive.
        /// </summary>
        public bool Equals(User obj)
        {
            User compareObj = obj;
            if (compareObj == null)
                return false;
            if (string.IsNullOrEmpty(this.Email))
            {
                // when a document assigned to a user, the user has no email
                return string.IsNullOrEmpty(compareObj.Email);
            }
            else
            {
                return (this.Email.Equals(compareObj.Email));
            }
        }


        /// <summary>
        /// Email starts empty and the setter rejects null, so this always hashes the email, which
        /// gives equal users equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            if (this.Email != null)
            {
                return this.Email.GetHashCode();
            }
            return 0;

        }



    }
}
