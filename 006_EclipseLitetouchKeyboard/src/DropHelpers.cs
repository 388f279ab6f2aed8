/*
 * Turns a WPF drop's data into strings: file paths first, in the order given, then any dropped
 * text.
 */
using System.Collections.Generic;
using System.Windows;

namespace Eclipse_Litetouch_Keyboard {
	class DropHelpers {

		public static List<string> GetDropStrings( DragEventArgs e ) {
			List<string> strings = new List<string>();
			string[] files = null;
			string text = string.Empty;

			DataObject dobj = e.Data as DataObject;
			string[] formats = dobj.GetFormats();
			if ( dobj.GetDataPresent( DataFormats.Text ) ) {
				text = dobj.GetData( DataFormats.Text, true ) as string;
			}

			if ( dobj.GetDataPresent( DataFormats.FileDrop ) ) {
				files = dobj.GetData( DataFormats.FileDrop, true ) as string[];
			}

			if ( files != null ) {
				if ( files.Length > 0 ) {
					foreach ( string s in files )
						strings.Add( s );
				}
			}

			if ( !string.IsNullOrEmpty( text ) ) {
				System.Uri parsed;
				if ( !System.Uri.TryCreate( text, System.UriKind.Absolute, out parsed )
					&& System.Uri.IsWellFormedUriString( "http://" + text, System.UriKind.Absolute ) )
					text = "http://" + text;
				strings.Add( text );
			}

			return strings;
		}
	}
}
