/*
 * Holds the GLP flags (GLP active, active backup, forced comment) as a settings object stored
 * through BaseSettings. The static constructor creates one shared instance over its own
 * CSLUniversalStorage. Every flag is gated by IsGLPSetuped: getters return false until
 * SetIsGLPSetuped(true) is called, and setters store false while it is unset. IsGLPActive can also
 * be forced on by CommandLine.GLP. Load and Save run the base file operations under
 * SecureUser.TryImpersonate, while the file mutex is created under DeImpersonate.
 */
using Welnovel.CommonSettingsLibrary;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Manager;

namespace Welnovel.Analytic31.ViewModel.Analytic3
{
    public class GLPSettings : BaseSettings
    {
        /// <summary>
        /// Plain field with no change notification, so SetIsGLPSetuped does not refresh bindings to
        /// the gated flags.
        /// </summary>
        private bool _isGLPSetuped;
        public const string IsGLPActiveStr = "IsGLPActive";
        private bool _isGLPActive;
        public const string ActiveBackupStr = "ActiveBackup";
        private bool _activeBackup;
        public const string IsForcedCommentStr = "IsForcedComment";
        private bool _isForcedComment;

        static GLPSettings()
        {
            GLPUniversalStorage = new CSLUniversalStorage();
            Settings = new GLPSettings( GLPUniversalStorage );
        }

        public static GLPSettings Settings { get; private set; }

        public static CSLUniversalStorage GLPUniversalStorage { get; private set; }


        public GLPSettings( CSLUniversalStorage storage ) : base( storage )
        {

        }

        // Свойства
        public bool IsGLPSetuped => _isGLPSetuped;

        public void SetIsGLPSetuped( bool value )
        {
            _isGLPSetuped = value;
        }


        public bool IsGLPActive
        {
            // && binds tighter than ||, so this is CommandLine.GLP || (_isGLPActive &&
            // IsGLPSetuped); the command-line switch turns GLP on even when it is not set up.
            get { return CommandLine.GLP || _isGLPActive && IsGLPSetuped; }
            set
            {
                // Returns early only when the value is unchanged and GLP is not set up; once set
                // up, even an unchanged assignment raises PropertyChanged.
                if ( _isGLPActive == value && !IsGLPSetuped )
                {
                    return;
                }

                // A true value assigned before setup is stored as false and is not restored by a
                // later SetIsGLPSetuped(true).
                _isGLPActive = value && IsGLPSetuped;
                OnPropertyChanged( IsGLPActiveStr );
            }
        }

        public bool ActiveBackup
        {
            get { return _activeBackup && IsGLPSetuped; }
            set
            {
                if ( _activeBackup == value && !IsGLPSetuped )
                {
                    return;
                }

                _activeBackup = value && IsGLPSetuped;
                OnPropertyChanged( ActiveBackupStr );
            }
        }

        public bool IsForcedComment
        {
            get { return _isForcedComment && IsGLPSetuped; }
            set
            {
                // Unlike the other two setters there is no early return, so every assignment
                // raises PropertyChanged.
                _isForcedComment = value && IsGLPSetuped;
                OnPropertyChanged( IsForcedCommentStr );
            }
        }

        /// <summary> Используется для загрузки настроек в файле. Произойдёт чтение с учётом пользователя, указанного в настройках </summary>
        public override void Load( string fileName )
        {
            using (SecureUser.TryImpersonate())
            {
                base.Load(fileName);
            }
        }

        /// <summary> Используется для сохранения настроек в файле. Произойдёт запись с учётом пользователя, указанного в настройках </summary>
        public override void Save( string fileName )
        {
            using (SecureUser.TryImpersonate())
            {
                base.Save(fileName);
            }
        }

        protected override System.Threading.Mutex CreateFileMutex( string fileName )
        {
            // The mutex is created and returned inside the DeImpersonate scope, so it is made
            // under the process identity rather than the impersonated one.
            using ( SecureUser.DeImpersonate() )
            {
                return CSLUtils.CreateFileMutex( fileName );
            }
        }
    }
}
