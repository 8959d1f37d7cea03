/*
 * Defines two event argument types for a named setting, one built on
 * ValueChangingEventArgs<object> and one on ValueChangedEventArgs<object>. Each passes the
 * previous and new values, typed as object, to its base class and adds the setting's name.
 */
namespace NoiseVibrationHarshness.Settings
{
    #region Event

    using QuavoRix.EventTypes;

    public class SettingChangedEventArgs : ValueChangedEventArgs<object>
    {
        #region Private

        /// <summary>
        /// Set only in the constructor and exposed read-only, so SettingName keeps whatever string
        /// was passed, including null.
        /// </summary>
        readonly string _settingName;

        #endregion

        #region Constructor

        public SettingChangedEventArgs(object previousValue, object newValue, string settingName)
            : base(previousValue, newValue)
        {
            _settingName = settingName;
        }

        #endregion

        public string SettingName
        {
            get { return _settingName; }
        }
    }

    #endregion

    #region Event

    public class SettingChangingEventArgs : ValueChangingEventArgs<object>
    {
        #region Private

        /// <summary>
        /// As in SettingChangedEventArgs, the name is fixed at construction and has no setter.
        /// </summary>
        readonly string _settingName;

        #endregion

        #region Constructor

        public SettingChangingEventArgs(object previousValue, object newValue, string settingName)
            : base(previousValue, newValue)
        {
            _settingName = settingName;
        }

        #endregion

        public string SettingName
        {
            get { return _settingName; }
        }
    }

    #endregion
}
