// Stand-in for MahApps.Metro's theme manager, which no registry here serves: a handful of accent
// colours and one light theme, put into the application's resources.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace MahApps.Metro
{
    /// <summary>
    /// A named accent colour; its resources hold the accent brush.
    /// </summary>
    public class Accent
    {
        public Accent(string name, Color color)
        {
            Name = name;
            Resources = new ResourceDictionary();
            Resources[ThemeManager.AccentBrushKey] = new SolidColorBrush(color);
        }

        public string Name { get; private set; }
        public ResourceDictionary Resources { get; private set; }
    }

    /// <summary>
    /// A named base theme; its resources hold the window's background brush.
    /// </summary>
    public class AppTheme
    {
        public AppTheme(string name, Color background)
        {
            Name = name;
            Resources = new ResourceDictionary();
            Resources[ThemeManager.ThemeBackgroundKey] = new SolidColorBrush(background);
        }

        public string Name { get; private set; }
        public ResourceDictionary Resources { get; private set; }
    }

    public static class ThemeManager
    {
        public const string AccentBrushKey = "AccentColorBrush";
        public const string ThemeBackgroundKey = "WhiteBrush";

        private static readonly List<Accent> accents = new List<Accent>
        {
            new Accent("Blue", Color.FromRgb(0x11, 0x9E, 0xDA)),
            new Accent("Green", Color.FromRgb(0x60, 0xA9, 0x17)),
            new Accent("Red", Color.FromRgb(0xE5, 0x14, 0x00)),
            new Accent("Orange", Color.FromRgb(0xFA, 0x68, 0x00)),
            new Accent("Purple", Color.FromRgb(0x65, 0x50, 0xD8)),
            new Accent("Teal", Color.FromRgb(0x00, 0xAB, 0xA9)),
            new Accent("Steel", Color.FromRgb(0x64, 0x76, 0x87)),
        };

        private static readonly List<AppTheme> themes = new List<AppTheme>
        {
            new AppTheme("BaseLight", Colors.White),
        };

        public static IEnumerable<Accent> Accents
        {
            get { return accents; }
        }

        /// <summary>
        /// The accent of that name, or null when there is none.
        /// </summary>
        public static Accent GetAccent(string name)
        {
            return accents.FirstOrDefault(a => a.Name == name);
        }

        /// <summary>
        /// The theme of that name, or null when there is none.
        /// </summary>
        public static AppTheme GetAppTheme(string name)
        {
            return themes.FirstOrDefault(t => t.Name == name);
        }

        /// <summary>
        /// Puts the accent's and the theme's resources into the application's resources in place
        /// of those of the accent and theme applied before, so DynamicResource users repaint.
        /// </summary>
        public static void ChangeAppStyle(Application app, Accent newAccent, AppTheme newTheme)
        {
            var merged = app.Resources.MergedDictionaries;
            foreach (var old in merged.Where(d => accents.Any(a => a.Resources == d) || themes.Any(t => t.Resources == d)).ToList())
            {
                merged.Remove(old);
            }
            merged.Add(newTheme.Resources);
            merged.Add(newAccent.Resources);
        }
    }
}
