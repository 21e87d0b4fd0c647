/*
 * MEF calls this listener for every editable text view. It converts the legacy view adapter to a
 * WPF view and logs the first content type it sees. For SQL buffers it attaches one
 * CompletionController, stored in the view's property bag.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Utilities;

namespace RalteRix.Vs
{
    // MEF entry point: one controller per text view, lifetime tied to the view.
    [Export(typeof(IVsTextViewCreationListener))]
    [ContentType("text")]
    [TextViewRole(PredefinedTextViewRoles.Editable)]
    internal sealed class CompletionControllerProvider : IVsTextViewCreationListener
    {
        [Import] internal IVsEditorAdaptersFactoryService AdapterService = null;
        [Import] internal ICompletionBroker CompletionBroker = null;
        [Import] internal SVsServiceProvider ServiceProvider = null;

        /// <summary>
        /// Process-wide flag, so only the first view of any content type, SQL or not, is logged.
        /// </summary>
        private static bool _loggedContentType;

        public void VsTextViewCreated(IVsTextView textViewAdapter)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            var view = AdapterService.GetWpfTextView(textViewAdapter);
            if (view == null) return;
            if (!_loggedContentType)
            {
                _loggedContentType = true;
                Log.Write("Editor content type: " + view.TextBuffer.ContentType.TypeName);
            }
            if (!SqlBuffers.IsSql(view.TextBuffer)) return;

            // Keyed by type, so a repeat callback for the same view reuses the existing controller
            // instead of attaching a second one.
            view.Properties.GetOrCreateSingletonProperty(() => new CompletionController(textViewAdapter, view, this));
            Log.Trace("Completion attached to " + view.TextBuffer.ContentType.TypeName + " view");
        }
    }
}
