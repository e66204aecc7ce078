/*
 * A plain list of Envelope objects that adds nothing to List<Envelope> beyond a parameterless
 * constructor.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telranix.Controls
{
    public class EnvelopeCollection : List<Envelope>
    {
        public EnvelopeCollection()
            : base()
        {
        }
    }
}
