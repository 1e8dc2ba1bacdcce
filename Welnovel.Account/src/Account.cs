/*
 * Holds one user account's name, permission flags, salted password hash and certificate bytes, and
 * raises change notifications through SetProperty. The password itself is never kept: SetPassword
 * draws a 16-byte random salt and stores the SHA-1 digest of the salt followed by the UTF-8
 * password, and CheckPassword recomputes that digest with the stored salt. FullHash digests all
 * fields into one value for the account's exact current state, which AccountManager matches to
 * find the active account, so any field change makes an earlier FullHash stale. The hash, random
 * and encoding instances are static, created lazily and shared by all accounts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Welnovel.Account.Helpers;

namespace Welnovel.Account
{
    public sealed class Account : NotifyPropertyChanged
    {
        #region Properties

        string _name;
        public string Name
        {
            get { return _name; }
            // Null is stored as the empty string, so FullHash never has to encode a null name.
            set { SetProperty(ref _name, value ?? string.Empty); }
        }
        
        Permissions _permissions;
        public Permissions Permissions
        {
            get { return _permissions; }
            set { SetProperty(ref _permissions, value); }
        }
        
        byte[] _passwordSalt;
        public byte[] PasswordSalt
        {
            get { return _passwordSalt; }
            set { SetProperty(ref _passwordSalt, value ?? EmptyBytes); }
        }

        byte[] _passwordHash;
        public byte[] PasswordHash
        {
            get { return _passwordHash; }
            set { SetProperty(ref _passwordHash, value ?? EmptyBytes); }
        }

        byte[] _certificate;
        public byte[] Certificate
        {
            get { return _certificate; }
            // HasCertificate is derived from this array's length, so it is notified together with
            // Certificate.
            set { SetProperty(ref _certificate, value ?? EmptyBytes, "Certificate", "HasCertificate"); }
        }
        
        #endregion

        #region FullHash

        /// <summary>
        /// Joins the UTF-8 name, the permissions as 8 bytes in machine byte order, the salt, the
        /// hash and the certificate with no separators or lengths, then hashes the result. Changing
        /// this order or any field's encoding changes every account's FullHash, so a hash already
        /// in shared memory would no longer match.
        /// </summary>
        internal byte[] FullHash
        {
            get
            {
                var bytes = new List<byte>();
                bytes.AddRange(Encoding.Value.GetBytes(Name ?? string.Empty));
                bytes.AddRange(BitConverter.GetBytes((ulong)Permissions));
                bytes.AddRange(PasswordSalt ?? EmptyBytes);
                bytes.AddRange(PasswordHash ?? EmptyBytes);
                bytes.AddRange(Certificate ?? EmptyBytes);
                // Locks the same Lazy wrapper as CalcHash, so the one shared hash instance is
                // never used by both at once.
                lock (HashAlgorithm)
                {
                    return HashAlgorithm.Value.ComputeHash(bytes.ToArray());
                }
            }
        }

        #endregion

        #region Password

        /// <summary>
        /// A null salt or password counts as empty, so CalcHash(null, null) hashes zero bytes.
        /// </summary>
        static byte[] CalcHash(byte[] salt, string password)
        {
            var bytes = new List<byte>();
            bytes.AddRange(salt ?? EmptyBytes);
            bytes.AddRange(Encoding.Value.GetBytes(password ?? string.Empty));
            lock (HashAlgorithm)
            {
                return HashAlgorithm.Value.ComputeHash(bytes.ToArray());
            }
        }

        public void SetPassword(string password)
        {
            // A fresh salt on every call means setting the same password twice stores a different
            // hash and gives a different FullHash.
            var salt = new byte[16];
            RandomGenerator.Value.GetBytes(salt);
            PasswordHash = CalcHash(salt, password);
            PasswordSalt = salt;
            // HasPassword has no setter, so its change is raised by hand.
            RaisePropertyChanged("HasPassword");
        }

        internal bool CheckPassword(string password)
        {
            return PasswordHash.SequenceEqual(CalcHash(PasswordSalt, password));
        }

        public bool HasPassword
        {
            // An account counts as passwordless when the empty password matches. After the
            // constructor's SetPassword(null), or after SetPassword(""), this returns false.
            get { return !CheckPassword(null); }
        }

        public bool HasCertificate
        {
            // Never null after construction, because the setter turns null into an empty array.
            get { return Certificate.Length > 0; }
        }

        #endregion

        #region Permissions

        /// <summary>
        /// A new account gets these five flags, which leave out ManageUsers.
        /// </summary>
        public static Permissions DefaultPermissions
        {
            get
            {
                return Permissions.CorrectPeaks | Permissions.CorrectComponents 
                    | Permissions.CorrectCalibration | Permissions.CorrectAverages
                    | Permissions.EditPlan;
            }
        }

        #endregion

        #region Constructors

        static readonly Lazy<HashAlgorithm> HashAlgorithm
            = new Lazy<HashAlgorithm>(() => new SHA1CryptoServiceProvider());

        static readonly Lazy<RandomNumberGenerator> RandomGenerator
            = new Lazy<RandomNumberGenerator>(() => new RNGCryptoServiceProvider());

        static readonly Lazy<Encoding> Encoding
            = new Lazy<Encoding>(() => new UTF8Encoding());

        /// <summary>
        /// The empty array that the setters and hash inputs use in place of null.
        /// </summary>
        static readonly byte[] EmptyBytes = new byte[0];

        /// <summary>
        /// Every setter runs here, so no field stays null and a new account starts with a random
        /// salt and the empty password.
        /// </summary>
        public Account()
        {
            Name = null;
            Permissions = DefaultPermissions;
            SetPassword(null);
            Certificate = null;
        }

        #endregion
    }
}
