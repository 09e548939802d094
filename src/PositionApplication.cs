using Torrimex.Navsuite.ClientChannels;
using Torrimex.Navsuite.ClientChannelHandling;
using Torrimex.Navsuite.Applications.Common;


namespace Torrimex.Navsuite.Applications.Position
{
    /// <summary>
    /// Position application.
    /// </summary>
    public sealed class PositionApplication : ApplicationBase
    {
        /// <summary>
        /// Create a new position application.
        /// </summary>
        public PositionApplication()
        {
        }

        /// <summary>
        /// Initialise any resources the application requires to run (e.g. GPS simulation)
        /// before the app is loaded. This method should not be confused with the Initializing mode.
        /// </summary>
        public override void Initialise()
        {
        }

        /// <summary>
        /// Get the child form for this pane.
        /// </summary>
        /// <param name="paneArgs">Context information.</param>
        /// <returns></returns>
        protected override PaneBaseControl DeliverPaneChild(ChangePaneContentsEventArgs paneArgs)
        {
            // The controller needs the form in its constructor, so the form is built first and
            // then gets its controller.
            PositionPaneForm positionForm = new PositionPaneForm();
            positionForm.Controller = new PositionController(positionForm, this);
            return positionForm;
        }
    }
}
