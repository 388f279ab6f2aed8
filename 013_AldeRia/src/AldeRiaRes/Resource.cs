using System.Resources;

namespace AldeRiaRes
{
    /// <summary>
    /// The strings of the AldeRia editors, menus and dialogs (Resource.resx).
    /// </summary>
    public static class Resource
    {
        private static ResourceManager s_manager;

        public static ResourceManager Manager
        {
            get
            {
                if (s_manager == null)
                {
                    s_manager = new ResourceManager("AldeRiaRes.Resource", typeof(Resource).Assembly);
                }
                return s_manager;
            }
        }
    }
}
