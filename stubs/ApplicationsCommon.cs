// Stand-in for the host (the suite's shell): the application, pane and controller bases, and the
// application context that the host runs. Only what the Position application calls is here.
using System;
using System.Drawing;
using System.Windows.Forms;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.UI;
using Torrimex.Widgets;

namespace Torrimex.Navsuite.SharedLocalModules
{
  /// <summary>
  /// The display mode that picks a pane's theme.
  /// </summary>
  public enum UIMode { Day, Night }
}

namespace Torrimex.Navsuite.Applications.Common
{
  /// <summary>
  /// How the host marks the pane's menu.
  /// </summary>
  public enum MenuIndicatorMode { None, Graphic }

  /// <summary>
  /// Context information that the host passes when it asks an application for its pane.
  /// </summary>
  public class ChangePaneContentsEventArgs : EventArgs
  {
  }

  /// <summary>
  /// Named by the applications only through an alias.
  /// </summary>
  public class AppController
  {
  }

  /// <summary>
  /// An application that the host loads.
  /// </summary>
  public abstract class ApplicationBase
  {
    public virtual void Initialise()
    {
    }

    protected abstract PaneBaseControl DeliverPaneChild(ChangePaneContentsEventArgs paneArgs);

    /// <summary>
    /// The host's call: takes the application's pane, sets its menu up and activates it.
    /// </summary>
    public PaneBaseControl LoadPane(ChangePaneContentsEventArgs paneArgs)
    {
      PaneBaseControl pane = DeliverPaneChild(paneArgs);
      pane.Controller.SetUpApplicationMenu(new MenuController());
      pane.ActivatePane();
      return pane;
    }
  }

  /// <summary>
  /// The controller of an application's pane.
  /// </summary>
  public abstract class ControllerBase
  {
    public abstract void SetUpApplicationMenu(MenuController menuController);
  }

  /// <summary>
  /// A pane that the host shows: its contents go in pnlPane, its menu in ApplicationMenu.
  /// </summary>
  public class PaneBaseControl : UserControl
  {
    protected Panel pnlPane;
    protected Theme _currentTheme;

    public PaneBaseControl()
    {
      pnlPane = new Panel();
      pnlPane.Dock = DockStyle.Fill;
      Controls.Add(pnlPane);
      Available = true;
    }

    public Rectangle AvailableRegion
    {
      get { return pnlPane.ClientRectangle; }
    }

    public ControllerBase Controller { get; set; }

    public MenuControl ApplicationMenu { get; set; }

    public bool Available { get; set; }

    public virtual void Cleanup()
    {
    }

    public virtual void ActivatePane()
    {
      RefreshTheme();
    }

    public virtual void DeactivatePane()
    {
    }

    protected virtual UIMode PaneMode
    {
      get { return UIMode.Day; }
    }

    protected virtual void RefreshTheme()
    {
      _currentTheme = ThemeController.GetTheme(PaneMode);
    }

    protected virtual MenuIndicatorMode UseMenuIndicator()
    {
      return MenuIndicatorMode.None;
    }
  }

  /// <summary>
  /// The application context that the host runs; its main form marshals calls to the UI thread.
  /// </summary>
  public class SingletonApplicationContext : ApplicationContext
  {
    private static Control _uiControl;

    public SingletonApplicationContext(Form mainForm) : base(mainForm)
    {
      _uiControl = mainForm;
    }

    /// <summary>
    /// Runs d on the UI thread: waits for it when wait is set, else queues it. With no window yet
    /// there is no UI thread to go to, and d runs at once.
    /// </summary>
    public static object Invoke(Delegate d, bool wait, object[] args)
    {
      Control ui = _uiControl;
      if(ui == null || !ui.IsHandleCreated)
        return d.DynamicInvoke(args);
      if(wait)
        return ui.Invoke(d, args);
      return ui.BeginInvoke(d, args);
    }
  }
}
