using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace BraveRia
{
  public class Read_Pr0 : IReader
  {
    public Read_Pr0()
    {
    }
    
    /// <summary>
    /// State lives in fields, so one instance must not run two reads at once. Start clears the
    /// error, so the instance can be reused afterwards.
    /// </summary>
    public bool Read(StreamReader input, IElementHandler elementHandler)
    {
      this.elementHandler = elementHandler;
      this.input = input;
      return Start();
    }
    
    public string ErrorString
    {
      get
      {
        return m_errorString;
      }
    }
    
  //
  // Private implementation that controls the reading from the Pr0 file. NOTE that
  // this is a simple recursive descent parser built from the following BNF...
  //
  // Start          ::= Elements EOF
  //
  // Elements       ::= Element Elements | nil
  //
  // Element        ::= '[' NAME ElementAttributes ']' |
  //                    '[' NAME ElementAttributes Elements ']'
  //
  // ElementAttributes ::= '=' Value ElementAttributes | ElementAttribute ElementAttributes | nil
  //
  // ElementAttribute  ::= NAME '=' Value
  //
  // Value          ::= NAME | '<' NAME <NAME chars>
  //
  // EOF and nil have their normal meaning.
  //
    private enum EnumTokens : int
    {
      EOI = 0,  // End of input
      LT = 1,   // A '[' token
      NAME = 2, // A string token
      EQ = 3,   // An '=' token
      GT = 4,   // A ']' token
      CV = 5    // A '<' token
    }
    
    /// <summary>
    /// Setting EOI makes every later Match and NextToken a no-op, so the parse unwinds without
    /// further handler calls.
    /// </summary>
    private void Error(string errorString)
    {
      // Stop the scanner
      ch = (char)0; token = EnumTokens.EOI;
      
      // Bale out, retaining the original error string if any error already exists...
      if (null == m_errorString)
        m_errorString = errorString;
    }
    
    private void NextChar()
    {
      // A zero char marks end of input; once it is set no further reads happen. A NUL character in
      // the data also ends input.
      if((char)0 != ch)
      {
        // Save the current char
        char Hold = ch;
        
        // Invalidate the current char
        ch = (char)0;
        
        // Get the next char from the stream
        int I = input.Read();
        
        // If the read was successful...
        if(I != -1)
        {
          // Advance the special look back chars...
          preprech = prech;
          prech = Hold;
          
          // Set up the 'current' char
          ch = (char)I;
        }
      }
    }
    
    private bool IsSpace()
    {
      return (' ' == ch) || ('\t' == ch) || ('\n' == ch) || ('\r' == ch);
    }
    
    private bool IsName()
    {
      // Quotes and backslashes are allowed inside unquoted names.
      return (false == IsSpace()) && ((char)0 != ch) && ('[' != ch) && ('=' != ch) && (']' != ch) && ('<' != ch);
    }
    
    private void EatWhitespace()
    {
      while(IsSpace())
        NextChar();
    }
    
    private void NextToken()
    {
      // Do not proceed if an error has occured
      if(null != m_errorString)
        return;
      
      // Eat *any* pending whitespace (only if not at the end of input)
      if((char)0 != ch)
        EatWhitespace();
      
      switch(ch)
      {
        // End of input
        case (char)0: token = EnumTokens.EOI; return;
        
        // Left square bracket
        case '[': token = EnumTokens.LT; NextChar(); return;
        
        // Equals
        case '=': token = EnumTokens.EQ; NextChar(); return;
        
        // Right square bracket
        case ']': token = EnumTokens.GT; NextChar(); return;

        // Left angle bracket
        case '<': token = EnumTokens.CV; NextChar(); return;

        // A quoted string
        case (char)39:  // Single quote
          
        // Skip over the single quote
        NextChar();
        
        // Clear the token string
        tokenText = "";
        
        // Collect a string - skip escaped quotes - \'
        while((char)0 != ch)
        {
          if(ch == (char)39) 
          {
            if(prech != '\\')
              break;
              
            // remove the slash
            tokenText = tokenText.Remove(tokenText.Length - 1);
            // A quote after a single backslash is kept and the backslash dropped, so 'a\'b' yields
            // a'b. After a double backslash the quote ends the string and one backslash is kept,
            // so 'a\\' yields a\.
            if(preprech == '\\')
              break;
            else 
              tokenText += ch;
            NextChar();
          }
          else
          {
            tokenText += ch;
            NextChar();
          }
        }
        
        if((char)39 == ch)
        {
          token = EnumTokens.NAME;
          NextChar();
        }
        else
          Error("Invalid syntax - Missing ' from end of string");
          
        return;

        // Another token...
        default:
          
        // Clear the token string
        tokenText = "";
        
        // Collect a string
        while(IsName())
        {
          tokenText += ch;
          NextChar();
        }
        
        // It is a string...
        token = EnumTokens.NAME;
        
        return;
      }
    }
    
    private void Match(EnumTokens required)
    {
      if(token != required)
        Error("Invalid syntax - Match failed");

      NextToken();
    }
    
    /// <summary>
    /// Starting and Finished are sent even when parsing fails; the return value tells the caller
    /// which happened.
    /// </summary>
    private bool Start()
    {
      m_errorString = null;
      
      // Let the export know we're starting...
      if(null != elementHandler)
        elementHandler.Starting();
        
      // Set up the look back chars
      prech = preprech = (char)32;     // x-space
      // ch must be non-zero or NextChar would never read. The spaces also stop look-back chars
      // left from an earlier Read being taken for a backslash.
      ch = (char)32;                   // x-space
      
      // Get the first token
      NextToken();
      
      // Verify to see if the data is correctly formatted (i.e. starts with a '[')
      switch(token)
      {
        case EnumTokens.LT:
     
         Elements();
         break;
         
       default:
        
         // Empty or whitespace-only input succeeds; anything else not starting with '[' fails
         // here.
         Match(EnumTokens.EOI);
         break;
      }
      
      // Let the export know we're done...
      if(null != elementHandler)
        elementHandler.Finished();
      
      // Tell the caller if we +really+ succeeded...
      return null == m_errorString;
    }
    
    private void Elements()
    {
      for(;(null == m_errorString) && (token == EnumTokens.LT);)
        Element();
    }
    
    private void Element()
    {
      Match(EnumTokens.LT);
      
      // Captured before Match, which replaces tokenText with the next token.
      string elementName = tokenText;

      Match(EnumTokens.NAME);
      
      ElementAttributes();
      
      // Notify the export of an element...
      if((null == m_errorString) && (null != elementHandler))
        elementHandler.StartElement(elementName, attributes);
      
      Elements();
      
      Match(EnumTokens.GT);
      
      // Notify the export of the end of an element...
      if((null == m_errorString) && (null != elementHandler))
        elementHandler.EndElement();
    }
    
    private void ElementAttributes()
    {
      // Clear the attribute collection
      attributes.Clear();

      // Prepare for the some attributes strings (if they exist with no keys)
      string anAttributeName; string anAttributeValue;
      
      if(token == EnumTokens.EQ)
      {
        // Get the attribute name key
        anAttributeName = tokenText;
        
        // Match equals
        Match(EnumTokens.EQ);
        
        if(token == EnumTokens.CV)
        {
          // Get the attribute value
          CountedValue(out anAttributeValue);
        }
        else
        {
          // Get the attribute value
          Value(out anAttributeValue);
        }
          
        // Add the attribute...
        attributes.AddAttribute(anAttributeName, anAttributeValue, false);
      }
      
      // As long as there is something to consider...
      while((m_errorString == null) && (token == EnumTokens.NAME))
        ElementAttribute();

      // An element cut off by end of input is reported here.
      if((token != EnumTokens.LT) && (token != EnumTokens.GT))
        Error("Syntax error - attributes should end with '[' or ']'");
    }
    
    private void ElementAttribute()
    {
      // Get the attribute name key
      string anAttributeName = tokenText;
      
      // Match the name...
      Match(EnumTokens.NAME);
      
      // Match equals...
      Match(EnumTokens.EQ);

      // Prepare for the attribute value(s)
      string anAttributeValue; bool convert;
      
      if(token == EnumTokens.CV)
      {
        // Get the attribute value
        CountedValue(out anAttributeValue);
        // Named counted values are added with convert true, while the unnamed leading one uses
        // false.
        convert = true;
      }
      else
      {
        // Get the attribute value
        Value(out anAttributeValue);
        convert = false;
      }
        
      // Add the attribute...
      attributes.AddAttribute(anAttributeName, anAttributeValue, convert);
    }
    
    private void CountedValue(out string value)
    {
      // We want to be matching a counted value
      Match(EnumTokens.CV);

      // Extract the total bytes...
      int totalBytes;
      if(!int.TryParse(tokenText, NumberStyles.Integer, CultureInfo.InvariantCulture, out totalBytes) || totalBytes < 0)
      {
        Error("Invalid syntax - counted value block has an invalid length");
        value = "";
        return;
      }
      
      // Skip to the first byte to count-collect.
      EatWhitespace();
      
      StringBuilder val = new StringBuilder();
      int i = 0;
      
      for(;i < totalBytes; i++)
      {
        val.Append(ch);
        int read = input.Read();
        
        // Readable ?
        if(-1 == read)
        {
          // The read after the last counted character must also succeed, so at least one character
          // has to follow the value; a value ending exactly at end of input fails here.
          Error("input.Read() failed whilst processing a counted value block");
          break;
        }
        // The raw value is read straight from the stream, bypassing NextChar, so the count is in
        // characters as decoded by the StreamReader and the look-back chars stay unchanged. For
        // "<5 hello]" the loop collects "hello" and leaves ch on ']'.
        ch = (char)read;
      }
      
      if(i == totalBytes)
      {
        value = val.ToString();
      
        // Retrieve the next token...
        NextToken();
      }
      else
        value = "";
    }

    private void Value(out string value)
    {
      value = tokenText;
      Match(EnumTokens.NAME);
    }

    // The data contained within the file...
    private IElementHandler elementHandler = null;
    
    // The file we're using as a source of input data and its associated
    // properties...
    private StreamReader input;
    private EnumTokens token = EnumTokens.EOI; // A token IDentifier
    private string tokenText = null;           // The current token text
    private char ch = '\0';                    // The current char
    private char prech = '\0';                 // Previous character
    private char preprech = '\0';              // Prev previous character

    // The operational error code, if any
    private string m_errorString;
    
    // Attribute collector
    private AttributesMap attributes = new AttributesMap();
    
    private class Compo : System.Collections.Generic.IEqualityComparer<string>
    {
       public bool Equals(string x, string y)
       {
         return (0 == String.Compare(x, y, false));
       }

        public int GetHashCode(string obj)
        {
          return obj.GetHashCode();
        }
    }
  }
}
