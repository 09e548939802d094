// Stand-in for the host's application menus: panels of buttons under a pane, each button calling
// the delegate that the application hands in. Only what the Position application calls is here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Torrimex.Navsuite.Common.UI;
using Torrimex.Toolkit.LanguageTranslation;

namespace Torrimex.Navsuite.Common.UI
{
  public delegate void MultiChangedEventHandler(object sender, MultiChangedEventArgs e);

  public class MultiChangedEventArgs : EventArgs
  {
  }

  /// <summary>
  /// A menu button: its caption, and under it an additional line.
  /// </summary>
  public class MultiButton : Button
  {
    private readonly string _caption;
    private string _additionalButtonText;

    public MultiButton(string caption)
    {
      _caption = caption;
      Text = caption;
    }

    public object DomainData { get; set; }

    public string AdditionalButtonText
    {
      get { return _additionalButtonText; }
      set
      {
        _additionalButtonText = value;
        Text = _caption + "\n" + value;
      }
    }
  }
}

namespace Torrimex.Navsuite.UI
{
  public enum ApplicationMenu { Position }

  /// <summary>
  /// Builds the menus of the applications.
  /// </summary>
  public sealed class MenuController
  {
    // Each menu's buttons as panel/button, in the order of the delegates that the application
    // hands in; a button's caption is its name in the language table.
    private static readonly Dictionary<ApplicationMenu, string[]> Layouts = new Dictionary<ApplicationMenu, string[]>
    {
      { ApplicationMenu.Position, new[] { "MainPanel/btnSatInfo", "SatInfoPanel/btnPosition", "MainPanel/btnGpsTds" } }
    };

    public MenuControl GetMenu(ApplicationMenu menu, ArrayList delegates)
    {
      MenuControl menuControl = new MenuControl();
      string[] layout = Layouts[menu];
      for(int i = 0; i < layout.Length; i++)
      {
        string[] panelAndButton = layout[i].Split('/');
        menuControl.Add(panelAndButton[0], panelAndButton[1], (MultiChangedEventHandler)delegates[i]);
      }
      return menuControl;
    }
  }

  /// <summary>
  /// A menu: named panels of buttons, one panel shown at a time.
  /// </summary>
  public class MenuControl : FlowLayoutPanel
  {
    private readonly Dictionary<string, List<MultiButton>> _panels = new Dictionary<string, List<MultiButton>>();

    public MenuControl()
    {
      Height = 52;
    }

    internal void Add(string panel, string name, MultiChangedEventHandler handler)
    {
      MultiButton button = new MultiButton(LT.Get(name));
      button.Name = name;
      button.Size = new Size(110, 44);
      button.Click += delegate(object sender, EventArgs e) { handler(sender, new MultiChangedEventArgs()); };
      if(!_panels.ContainsKey(panel))
        _panels[panel] = new List<MultiButton>();
      _panels[panel].Add(button);
    }

    public void SetCurrentPanel(string panel)
    {
      Controls.Clear();
      Controls.AddRange(_panels[panel].ToArray());
    }

    /// <summary>
    /// The button of that name on that panel, null where there is none.
    /// </summary>
    public MultiButton GetButton(string panel, string name)
    {
      List<MultiButton> buttons;
      return _panels.TryGetValue(panel, out buttons) ? buttons.Find(b => b.Name == name) : null;
    }

    public bool Available
    {
      get { return Enabled; }
      set { Enabled = value; }
    }
  }
}
