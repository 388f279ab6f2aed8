using System.IO;

namespace BraveRia
{
  /// <summary>
  /// A parser of profile text that reports each element to a handler
  /// </summary>
  public interface IReader
  {
    bool Read(StreamReader input, IElementHandler elementHandler);

    string ErrorString
    {
      get;
    }
  }

  /// <summary>
  /// Receives the elements of the text in document order
  /// </summary>
  public interface IElementHandler
  {
    void Starting();

    /// <summary>
    /// The attribute map is reused for the next element: consume or copy it here.
    /// </summary>
    void StartElement(string name, IAttributesMap attributes);

    void EndElement();

    void Finished();
  }
}
