using System.Windows.Forms;

namespace IxraDex
{
    public class ViewBase : UserControl
    {
        /// <summary>
        /// Null until SetId is called.
        /// </summary>
        private string m_id;

        public string Id { get { return m_id; } }

        /// <summary>
        /// Can be called any number of times; each call replaces the previous id.
        /// </summary>
        public void SetId(string id)
        {
            m_id = id;
        }
    }
}
