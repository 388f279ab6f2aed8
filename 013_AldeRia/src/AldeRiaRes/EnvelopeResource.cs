using System.Drawing;

namespace AldeRiaRes
{
    /// <summary>
    /// The response curve dialog; the envelope editor fills it above the buttons.
    /// </summary>
    public class EnvelopeResource : ResourceForm
    {
        public EnvelopeResource()
            : base("title_envelope", new Size(340, 418))
        {
        }
    }
}
