/*
 * Defines small data carriers that take all their values through one constructor and expose them
 * only through getters, so an instance does not change once built. Two hold identifiers, and three
 * hold camera-style settings: three float positions or a single on/off flag.
 */
namespace SolneDor.DataAccess
{
    #region Classes_564ae4c5_83bd_4e24_9854_f95d6168527a

    /// <summary>
    /// Pairs a numeric client ID with a user string; the private setters are assigned only in the
    /// constructor, and a null user is stored as given.
    /// </summary>
    public class StatusControlLock
    {
        public long ClientID { get; private set; }
        public string User { get; private set; }

        public StatusControlLock(long clientID, string user)
        {
            ClientID = clientID;
            User = user;
        }
    }

    public class StatusControlPriority
    {
        public long EntityID { get; private set; }

        public StatusControlPriority(long entityID)
        {
            EntityID = entityID;
        }
    }

    #endregion Classes_564ae4c5_83bd_4e24_9854_f95d6168527a

    #region Classes_b9fc813c_4ed6_4bb8_899e_0a4e1f636d04

    /// <summary>
    /// Pan, tilt and zoom sit in private fields behind getter-only properties, so the values are
    /// fixed at construction.
    /// </summary>
    public class AbsolutePTZ
    {
        #region Variables_c54757ed_d384_4327_a356_dc844ed72981

        private float _panProperty;
        private float _tiltProperty;
        private float _zoomProperty;

        public float Pan
        {
            get { return _panProperty; }
        }

        public float Tilt
        {
            get { return _tiltProperty; }
        }

        public float Zoom
        {
            get { return _zoomProperty; }
        }

        #endregion Variables_c54757ed_d384_4327_a356_dc844ed72981

        /// <summary>
        /// Stores the three floats exactly as passed, with no range check or clamping, so any float
        /// value is accepted.
        /// </summary>
        public AbsolutePTZ(float pan, float tilt, float zoom)
        {
            _panProperty = pan;
            _tiltProperty = tilt;
            _zoomProperty = zoom;
        }
    }

    public class AutoFocus
    {
        #region Variables_56c64f08_4e52_47de_99d7_db5e71f278a5

        private bool _activeProperty;

        public bool Active
        {
            get { return _activeProperty; }
        }

        #endregion Variables_56c64f08_4e52_47de_99d7_db5e71f278a5

        public AutoFocus(bool active)
        {
            _activeProperty = active;
        }
    }

    /// <summary>
    /// Same shape as AutoFocus: one flag, set once in the constructor.
    /// </summary>
    public class AutoIris
    {
        #region Variables_6ceb5bb1_49c5_4f2b_bd65_012a2d77f0cd

        private bool _activeProperty;

        public bool Active
        {
            get { return _activeProperty; }
        }

        #endregion Variables_6ceb5bb1_49c5_4f2b_bd65_012a2d77f0cd

        public AutoIris(bool active)
        {
            _activeProperty = active;
        }
    }

    #endregion Classes_b9fc813c_4ed6_4bb8_899e_0a4e1f636d04
}
