using System.Drawing;

namespace AldeRiaRes
{
    /// <summary>
    /// The response curve dialog; the envelope editor fills it above the buttons. Its
    /// InitializeComponent sets the scale dimensions itself.
    /// </summary>
    public class EnvelopeResource : ResourceForm
    {
        public EnvelopeResource()
            : base("title_envelope", new Size(340, 418), false)
        {
        }
    }
}
