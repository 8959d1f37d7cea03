using System;
using System.Collections.Generic;
using System.Text;

namespace MelnoZa.Common
{
    public abstract class HellCatPlugInDescriptor: IHellCatPlugInDescriptor
    {
        private readonly string title;

        public abstract string Name
        {
            get;
        }

        public virtual string FilenameFragment
        {
            get
            {
                return "HellCatWizard" + Name;
            }
        }

        public abstract IHellCatPlugIn CreatePlugIn(  QuavoRix.Property<Velbebex.Devices.IConverter >  virtualScopeProperty  );

        protected HellCatPlugInDescriptor()
        {
            // Name and DefaultTitle are virtual calls made here, before any derived constructor
            // body runs, so overrides must not rely on state set there. With Name "Foo" the key is
            // "HellCatWizardFooTitle".
            string temp = Velbebex.Common.AppResources.GetString(  "HellCatWizard" + Name + "Title" , true , false  );

            // A null or empty resource string falls back to DefaultTitle, and the title is fixed
            // once construction ends.
            if (  !String.IsNullOrEmpty( temp )  )
            {
                title = temp;
            }
            else
            {
                title = DefaultTitle;
            }
        }

        /// <summary>
        ///  The original default title - which is used if there is no value from the external
        ///  application resource.
        /// </summary>
        protected abstract string DefaultTitle
        {
            get;
        }

        /// <summary>
        ///   The application plugin title - retrieved from the external applications resource file.
        /// </summary>
        public String Title
        {
            get
            {
                return title;
            }
        }

        private CommandLineParser startupParameters;

        /// <summary>
        /// app supplies these if it launches the plugin from the commandline
        /// </summary>
        public CommandLineParser StartupParameters
        {
            get { return startupParameters; }
            set { startupParameters = value; }
        }

        /// <summary>
        /// provides a required list of crash reporting vlaues if soemthing goes wrong
        /// </summary>
        public virtual IEnumerable<string > CrashReportFiles
        {
            get
            {
                return Array.Empty<string>();
            }
        }

        /// <summary>
        /// The base returns this same instance, so StartupParameters is shared with the caller
        /// rather than copied.
        /// </summary>
        public virtual IHellCatPlugInDescriptor Copy()
        {
            return this;
        }
    }
}
