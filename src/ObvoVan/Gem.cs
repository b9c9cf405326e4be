/*
 * A scene-persistent singleton that holds the game's shared services. Awake lets the first Gem
 * survive scene loads and destroys any later copy. It then records the runtime platform, picks up
 * the sibling components the attribute requires, and creates the plain service objects. The static
 * accessors all go through instance and return null when no Gem exists. OnDestroy tears down the
 * created services, frees the singleton slot only if this Gem holds it, and drops every reference.
 */
namespace ObvoVan
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Unity adds these four components to the GameObject automatically, so the GetComponent calls
    /// in Awake find them.
    /// </summary>
    [RequireComponent(typeof(CClient)), RequireComponent(typeof(SoundManager)), RequireComponent(typeof(SceneController)), RequireComponent(typeof(FSM))]
    public class Gem : MonoBehaviour
    {
        /// <summary>
        /// Static so callers can read it without an instance. It is rewritten by each Awake that is
        /// not a discarded duplicate.
        /// </summary>
        public static PlatformType Platform;
        /// <summary>
        /// Never set in Awake. It only gets a value through the Main setter.
        /// </summary>
        protected UnityEngine.MonoBehaviour m_main;
        protected CClient m_catapult;
        protected FSM m_fsm;
        protected SceneController m_sceneController;
        protected SoundManager m_soundManager;
        protected LocalDB m_localDB;
        protected LocalStorage m_save;
        protected LocaliseManager m_localise;
        protected AnalyticsManager m_analytics;
        protected Logger m_logger;
        /// <summary>
        /// Filled by the first Awake, or lazily by the instance getter if something asks before
        /// Awake runs.
        /// </summary>
        private static Gem m_instance;

        public Gem()
        {
        }

        public virtual void Awake()
        {
            // If the instance getter already found this object, neither branch runs and setup
            // continues. That getter has already called DontDestroyOnLoad on it.
            if (m_instance == null)
            {
                m_instance = this;
                DontDestroyOnLoad(base.gameObject);
                Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
            }
            else if (this != m_instance)
            {
                // The return skips all setup, so a duplicate's service fields stay null. Its
                // OnDestroy then does nothing to the real singleton's services.
                Destroy(base.gameObject);
                return;
            }

            if (Application.platform == RuntimePlatform.Android)
            {
                Platform = PlatformType.ANDROID;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Platform = PlatformType.IOS;
            }
            else if (Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
            {
                Platform = PlatformType.WEB;
            }
            else
            {
                // Any platform not matched above, the editor included, counts as DESKTOP. FACEBOOK
                // is never assigned here.
                Platform = PlatformType.DESKTOP;
            }

            m_catapult = base.GetComponent<CClient>();
            m_fsm = base.GetComponent<FSM>();
            m_sceneController = base.GetComponent<SceneController>();
            m_soundManager = base.GetComponent<SoundManager>();

            m_localDB = new LocalDB(false);
            m_save = new LocalStorage(null);
            m_localise = new LocaliseManager();
            m_analytics = new AnalyticsManager();
            m_logger = new Logger();
        }

        /// <summary>
        /// Also runs for destroyed duplicates. Their fields are null, so each Destroy call is
        /// skipped.
        /// </summary>
        public void OnDestroy()
        {
            if (m_localDB != null)
            {
                m_localDB.Destroy();
            }
            if (m_localise != null)
            {
                m_localise.Destroy();
            }
            if (m_analytics != null)
            {
                m_analytics.Destroy();
            }
            if (m_logger != null)
            {
                m_logger.Destroy();
            }

            base.StopAllCoroutines();

            // Only the owning instance frees the slot, so a duplicate's teardown cannot clear the
            // live singleton.
            if (m_instance == this)
            {
                m_instance = null;
            }
            m_main = null;
            m_catapult = null;
            m_fsm = null;
            m_sceneController = null;
            m_soundManager = null;
            m_localDB = null;
            m_save = null;
            m_localise = null;
            m_analytics = null;
            m_logger = null;
        }

        public void Update()
        {
            // Analytics is the only service given a per-frame tick.
            if (m_analytics != null)
            {
                m_analytics.Update();
            }
        }

        public static bool HasInstance
        {
            get
            {
                return (m_instance != null);
            }
        }

        public static Gem instance
        {
            get
            {
                // A lazy lookup for calls made before Awake or after the owner is gone. It
                // searches the scene but never creates a Gem, so it can still return null.
                if (m_instance == null)
                {
                    m_instance = FindObjectOfType<Gem>();
                    if (m_instance != null)
                    {
                        DontDestroyOnLoad(m_instance.gameObject);
                    }
                }
                return m_instance;
            }
        }

        public static UnityEngine.MonoBehaviour Main
        {
            get
            {
                return ((instance != null) ? instance.m_main : null);
            }
            set
            {
                // When no Gem exists, the assignment is dropped silently.
                if (instance != null)
                {
                    instance.m_main = value;
                }
            }
        }

        public static CClient Catapult
        {
            get
            {
                return ((instance != null) ? instance.m_catapult : null);
            }
        }

        public static FSM FSM
        {
            get
            {
                return ((instance != null) ? instance.m_fsm : null);
            }
        }

        public static SceneController Scene
        {
            get
            {
                return ((instance != null) ? instance.m_sceneController : null);
            }
        }

        public static SoundManager SoundManager
        {
            get
            {
                return ((instance != null) ? instance.m_soundManager : null);
            }
        }

        public static LocalDB LocalDB
        {
            get
            {
                return ((instance != null) ? instance.m_localDB : null);
            }
        }

        public static LocalStorage Save
        {
            get
            {
                return ((instance != null) ? instance.m_save : null);
            }
        }

        public static LocaliseManager Localise
        {
            get
            {
                return ((instance != null) ? instance.m_localise : null);
            }
        }

        public static AnalyticsManager Analytics
        {
            get
            {
                return ((instance != null) ? instance.m_analytics : null);
            }
        }

        public static Logger Log
        {
            get
            {
                return ((instance != null) ? instance.m_logger : null);
            }
        }
    }
}
