namespace BraveRia
{
  /// <summary>
  /// Builds a node tree from the elements a reader reports: a tag the schema knows becomes its
  /// node, any other tag a Record that keeps its attributes.
  /// </summary>
  public class ElementHandler : IElementHandler
  {
    public ElementHandler(ISchema schema, IMsgSink msgSink)
    {
      this.schema = schema;
      this.msgSink = msgSink;
    }

    /// <summary>
    /// The first top-level element, or null
    /// </summary>
    public Base Root
    {
      get
      {
        return root;
      }
    }

    public void Starting()
    {
      root = current = null;
      if(null != schema.Validator)
        schema.Validator.Starting();
    }

    public void StartElement(string name, IAttributesMap attributes)
    {
      ParseParams pp = new ParseParams(current, name, attributes);
      bool valid = (null == schema.Validator)
        || (schema.Validator.MoveToChild(pp) && schema.Validator.StartElement(pp));
      Base node;
      if(valid && schema.Creator.IsKnown(name))
      {
        node = schema.Creator.Create(name, current);
        node.SetAttributes(attributes, msgSink);
      }
      else
        node = new Record(pp);
      if(null == root)
        root = node;
      current = node;
    }

    public void EndElement()
    {
      if(null != schema.Validator)
      {
        schema.Validator.EndElement(new ParseParams(current.Parent, current.Tag, null));
        schema.Validator.ReturnToParent();
      }
      current = current.Parent;
    }

    public void Finished()
    {
      if(null != schema.Validator)
        schema.Validator.Finishing();
    }

    private ISchema schema;
    private IMsgSink msgSink;
    private Base root = null;
    private Base current = null;
  }
}
