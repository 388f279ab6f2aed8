namespace BraveRia
{
    /// <summary>
    /// The schema of the node types registered with Base.Register; it validates nothing
    /// </summary>
    public class NodeSchema : ISchema, ICreateNodes
    {
        static NodeSchema()
        {
            Schema.Schemas.Register();
        }

        public IValidateNodes Validator
        {
            get
            {
                return null;
            }
        }

        public ICreateNodes Creator
        {
            get
            {
                return this;
            }
        }

        public bool IsKnown(string tag)
        {
            return Base.IsKnown(tag);
        }

        public Base Create(string tag, Base parent)
        {
            return Base.Create(tag, parent);
        }
    }
}
