using System;

namespace Zalvazo.Alias
{
    public static class Aliases
    {
        /// <summary>
        /// The resource folder name of a skin (device alias): a resource folder named by the Guid
        /// gets a leading '_' and '_' for '-', e.g. "ab-cd" gives "_ab_cd".
        /// </summary>
        public static string SkinIdToResourceName(string skinId)
        {
            return "_" + skinId.Replace('-', '_');
        }
    }
}
