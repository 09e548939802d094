// Stand-in for the host's themes and language tables. Only what the Position application calls is
// here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Torrimex.Navsuite.SharedLocalModules;

namespace Torrimex.Widgets
{
  /// <summary>
  /// A table of named colours.
  /// </summary>
  public class Theme
  {
    private readonly Dictionary<string, Color> _colors;

    public Theme(Dictionary<string, Color> colors)
    {
      _colors = colors;
    }

    public Color GetColor(string name)
    {
      return _colors[name];
    }
  }

  public static class ThemeController
  {
    private static readonly Dictionary<UIMode, Theme> _themes = new Dictionary<UIMode, Theme>
    {
      { UIMode.Day, new Theme(new Dictionary<string, Color> {
        { "PositionApplicationBackColor", Color.FromArgb(216, 226, 236) },
        { "PositionApplicationForeColor", Color.FromArgb(0, 150, 255) } }) },
      { UIMode.Night, new Theme(new Dictionary<string, Color> {
        { "PositionApplicationBackColor", Color.FromArgb(40, 0, 0) },
        { "PositionApplicationForeColor", Color.FromArgb(200, 40, 40) } }) }
    };

    public static Theme GetTheme(UIMode mode)
    {
      return _themes[mode];
    }
  }
}

namespace Torrimex.Toolkit.LanguageTranslation
{
  /// <summary>
  /// The language tables: every *.lang file beside this library, one key=text a line.
  /// </summary>
  public static class LT
  {
    private static readonly Lazy<Dictionary<string, string>> _table = new Lazy<Dictionary<string, string>>(Load);

    public static string NoValue
    {
      get { return "--"; }
    }

    /// <summary>
    /// The key's text, or the key itself where no table has it.
    /// </summary>
    public static string Get(string key)
    {
      string text;
      return _table.Value.TryGetValue(key, out text) ? text : key;
    }

    private static Dictionary<string, string> Load()
    {
      Dictionary<string, string> table = new Dictionary<string, string>();
      string folder = Path.GetDirectoryName(typeof(LT).Assembly.Location);
      foreach(string file in Directory.GetFiles(folder, "*.lang"))
      {
        foreach(string line in File.ReadAllLines(file))
        {
          int equals = line.IndexOf('=');
          if(equals > 0)
            table[line.Substring(0, equals)] = line.Substring(equals + 1);
        }
      }
      return table;
    }
  }
}
