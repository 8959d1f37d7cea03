namespace Velbebex.Windows.Properties;

using System.CodeDom.Compiler;
using System.ComponentModel;


[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
public class Resources
{

    private static global::System.Resources.ResourceManager resourceMan;

    private static global::System.Globalization.CultureInfo resourceCulture;

    internal Resources()
    {
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static global::System.Resources.ResourceManager ResourceManager
    {
        get
        {
            if ((resourceMan is null))
            {
                global::System.Resources.ResourceManager temp = new("Velbebex.Windows.Properties.Resources", typeof(Resources).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static global::System.Globalization.CultureInfo Culture
    {
        get
        {
            return resourceCulture;
        }
        set
        {
            resourceCulture = value;
        }
    }

    public static string Button_Back
    {
        get
        {
            return ResourceManager.GetString("Button-Back", resourceCulture);
        }
    }

    public static string Button_Cancel
    {
        get
        {
            return ResourceManager.GetString("Button-Cancel", resourceCulture);
        }
    }

    public static string Button_Finish
    {
        get
        {
            return ResourceManager.GetString("Button-Finish", resourceCulture);
        }
    }

    public static string Button_Help
    {
        get
        {
            return ResourceManager.GetString("Button-Help", resourceCulture);
        }
    }

    public static string Button_Next
    {
        get
        {
            return ResourceManager.GetString("Button-Next", resourceCulture);
        }
    }

    public static string Button_Open
    {
        get
        {
            return ResourceManager.GetString("Button-Open", resourceCulture);
        }
    }

    public static string Caption_Cancel
    {
        get
        {
            return ResourceManager.GetString("Caption-Cancel", resourceCulture);
        }
    }

    public static string Caption_Ok
    {
        get
        {
            return ResourceManager.GetString("Caption-Ok", resourceCulture);
        }
    }

    public static string DontShowThisMessageAgain
    {
        get
        {
            return ResourceManager.GetString("DontShowThisMessageAgain", resourceCulture);
        }
    }

    public static string TireValidationError
    {
        get
        {
            return ResourceManager.GetString("TireValidationError", resourceCulture);
        }
    }
}
