/*
 * Wraps a program item in a list entry that shows the item's title and sorts by it. The title
 * label is filled when the template is applied, and the item's own tooltip is cleared.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Eclipse_Litetouch_Keyboard
{
    public partial class ProgramListItem : UserControl, IComparable
    {
        public ProgramListItem()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            if( ProgrammingContainer != null )
            {
                ProgrammingTitle.Content = ProgrammingContainer.ProgrammingTitle;
                ProgrammingContainer.ToolTip = null;
            }
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Orders by ProgrammingTitle using culture-sensitive string.Compare; an entry without a
        /// container compares equal to anything.
        /// </summary>
        public int CompareTo( object obj )
        {
            if( ProgrammingContainer == null )
                return 0;
            ProgramListItem item = obj as ProgramListItem;
            return string.Compare( ProgrammingContainer.ProgrammingTitle, item.ProgrammingContainer.ProgrammingTitle );
        }

        public override string ToString()
        {
            string rc = "ProgramListItem";
            if( ProgrammingContainer != null )
                rc = ProgrammingContainer.ProgrammingTitle;
            return rc;
        }
    }
}
