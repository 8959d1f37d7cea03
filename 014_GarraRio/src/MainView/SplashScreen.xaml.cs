/*
 * Shows a splash window whose image comes from an optional assembly beside the application, or
 * else from an image embedded in the executing assembly. The constructor registers two dependency
 * properties with defaults from SplashScreenHelper and builds the XAML content. It then sizes the
 * Splash image and the window to the bitmap's pixel dimensions. ShowVersion and VersionNumber read
 * and write those properties through GetValue and SetValue.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Velbebex.Services.Helpers;

namespace GarraRio.Wpf.MainView;

/// <summary>
/// Interaction logic for SplashScreen.xaml
/// </summary>
internal sealed partial class SplashScreen
{
#region Constants & Static Fields

    /// <summary>
    /// This is the file name of the optional assembly, looked up in the application base directory.
    /// </summary>
    private const string resourcesFolderName = "Oem.dll";
    /// <summary>
    /// A manifest resource in that assembly whose name ends with this suffix is taken as the splash
    /// image.
    /// </summary>
    private const string embeddedResourceNameSuffix = ".splash.png";
    /// <summary>
    /// This embedded image in the executing assembly is used when the optional assembly or its
    /// resource is absent.
    /// </summary>
    private const string resourceName = "GarraRio.Wpf.splash-tm.png";
    public readonly   DependencyProperty ShowVersionProperty;
    public readonly   DependencyProperty VersionNumberProperty;

#endregion

#region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="SplashScreen" /> class.
    /// </summary>
    public SplashScreen()
    {
        this.ShowVersionProperty = DependencyProperty.Register(nameof(ShowVersion), typeof(bool), typeof(SplashScreen), new PropertyMetadata(SplashScreenHelper.ShowVersion));
        this.VersionNumberProperty = DependencyProperty.Register(nameof(VersionNumber), typeof(string), typeof(SplashScreen), new PropertyMetadata(SplashScreenHelper.VersionNumber));

        // Must run before Splash is used, because that named element is created here.
        InitializeComponent();

        var bitmapFrame = BitmapFrame.Create(GetResources());
        // Pixel sizes are used, so a 400×300 image gives a 400 by 300 unit window whatever the
        // file's DPI.
        this.Splash.Height = bitmapFrame.PixelHeight;
        this.Height = this.Splash.Height;

        this.Splash.Source = bitmapFrame;

        this.Splash.Width = bitmapFrame.PixelWidth;
        this.Width = this.Splash.Width;
    }

#endregion

#region Dependency Properties

    /// <summary>
    /// Gets or sets the show version.
    /// </summary>
    /// <value>The show version.</value>
    public bool ShowVersion
    {
        get => (bool)this.GetValue(this.ShowVersionProperty);
        set => this.SetValue(this.ShowVersionProperty, value);
    }

    /// <summary>
    /// Gets or sets the version number.
    /// </summary>
    /// <value>The version number.</value>
    public string VersionNumber
    {
        get => (string)this.GetValue(this.VersionNumberProperty);
        set => this.SetValue(this.VersionNumberProperty, value);
    }

#endregion

#region Methods

    private static Stream? GetResources()
    {
        var assembly = Assembly.GetExecutingAssembly();

        var uriBuilder = new UriBuilder(AppContext.BaseDirectory);

        // With a base directory such as C:\App\, the trailing separator makes GetDirectoryName
        // return C:\App itself.
        var codeBase = Path.GetDirectoryName(Uri.UnescapeDataString(uriBuilder.Path));
        // GetDirectoryName returns null for a root path, and the lookup is then skipped.
        if (codeBase != null)
        {
            var resourcesFolderDllPath = Path.Combine(codeBase, resourcesFolderName);
            if (File.Exists(resourcesFolderDllPath))
            {
                var oemAssembly = Assembly.LoadFrom(resourcesFolderDllPath);

                // Only the first matching resource name is used.
                var splashScreenPNG = oemAssembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith(embeddedResourceNameSuffix));
                if (splashScreenPNG != null)
                {
                    return oemAssembly.GetManifestResourceStream(splashScreenPNG);
                }
            }
        }

        // Returns null if resourceName is not embedded in the executing assembly.
        return assembly.GetManifestResourceStream(resourceName);
    }

#endregion
}
