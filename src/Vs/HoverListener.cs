/*
 * Creates one hover controller for each editable text view whose buffer is SQL, passing the
 * imported glyph service. The controller is kept in the view's properties, so a repeat call for
 * the same view reuses it; views of other content types are skipped.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
using RalteRix.Core;

namespace RalteRix.Vs
{
    /// <summary>
    /// Attaches the hover controller to every open SQL text view.
    /// </summary>
    [Export(typeof(IWpfTextViewCreationListener))]
    [ContentType("text")]
    [TextViewRole(PredefinedTextViewRoles.Editable)]
    internal sealed class HoverListener : IWpfTextViewCreationListener
    {
        [Import] internal IGlyphService GlyphService = null;

        public void TextViewCreated(IWpfTextView textView)
        {
            if (!SqlBuffers.IsSql(textView.TextBuffer)) return;
            textView.Properties.GetOrCreateSingletonProperty(() => new HoverController(textView, GlyphService));
            Log.Trace("Hover attached to " + textView.TextBuffer.ContentType.TypeName + " view");
        }
    }
}
