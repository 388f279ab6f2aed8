/*
 * Scans a directory for files matching a pattern on a background thread and fills a WPF
 * ItemsControl with one ProgramListItem for each file its program item accepts. The scan starts as
 * soon as the object is constructed. The worker passes each path to the UI thread through the
 * Dispatcher and pauses 25 ms between files. After the last file it asks the UI thread to sort the
 * items once. The container, the search settings and the thread are held in fields that the worker
 * and the UI-thread callbacks share.
 */
using System.IO;
using System.Threading;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Eclipse_Litetouch_Keyboard
{
    class PopulateProgramSelection : UserControl
    {
        Thread m_populateApplicationSelectionThread = null;
        private ItemsControl m_container;
        private string m_path;
        private string m_searchPattern;
        private SearchOption m_option;
        public PopulateProgramSelection( ItemsControl container, string rootSearchDir, string searchPattern, SearchOption option )
        {
            // Both delegates must exist before the worker starts, because the worker marshals
            // through them with Dispatcher.Invoke.
            PopulateApplicationSelection_Call = new PopulateApplicationSelectionDelegate( PopulateApplicationSelectionThreadSafe );
            Finished_Call = new FinishedDelegate( FinishedThreadSafe );
            FillItemsContainer_AddFiles(container, rootSearchDir, searchPattern, option);
        }
        private void FillItemsContainer_AddFiles(ItemsControl container, string path, string searchPattern, SearchOption option)
        {
            m_container = container;
            m_option = option;
            m_path = path;
            m_searchPattern = searchPattern;
            ThreadStart ts = new ThreadStart(PopulateApplicationSelectionThread);
            m_populateApplicationSelectionThread = new Thread(ts);
            // As a background thread it does not keep the process alive if the scan is still
            // running at exit.
            m_populateApplicationSelectionThread.IsBackground = true;
            m_populateApplicationSelectionThread.Start( );
        }

        private void PopulateApplicationSelectionThread()
        {
            string[] filePaths;
            // A missing or unreadable directory ends the scan quietly, leaving the container
            // unchanged and skipping the final sort.
            try
            {
                filePaths = Directory.GetFiles( m_path, m_searchPattern, m_option );
            }
            catch( IOException )
            {
                return;
            }
            catch( System.UnauthorizedAccessException )
            {
                return;
            }
            if( filePaths.Length < 1 )
                return;
            foreach( string filename in filePaths )
            {
                PopulateApplicationSelectionThreadSafe( filename );
                Thread.Sleep( 25 );
            }
            FinishedThreadSafe( );
        }
        delegate void PopulateApplicationSelectionDelegate(string filename);
        PopulateApplicationSelectionDelegate PopulateApplicationSelection_Call;
        /// <summary>
        /// When called from the worker, it re-invokes itself synchronously through the Dispatcher,
        /// so the worker waits until each item is built and added on the UI thread.
        /// </summary>
        private void PopulateApplicationSelectionThreadSafe(string filename)
        {
            if( !this.Dispatcher.CheckAccess() )
                this.Dispatcher.Invoke( PopulateApplicationSelection_Call, new object[] { filename } );
            else
            {
                ProgramListItem temp = new ProgramListItem( );
                // Items whose programming is rejected are dropped; if there is no container to add
                // to, the worker thread is aborted.
                if( temp.ProgrammingContainer.SetProgramming( filename ) )
                {
                    if( m_container != null )
                    {
                        m_container.Items.Add( temp );
                        temp = new ProgramListItem();
                    }
                    else
                    {
                        if( m_populateApplicationSelectionThread != null )
                            m_populateApplicationSelectionThread.Abort( );
                    }
                }
            }
        }

        delegate void FinishedDelegate();
        FinishedDelegate Finished_Call;
        private void FinishedThreadSafe()
        {
            if( !this.Dispatcher.CheckAccess() )
                this.Dispatcher.Invoke(Finished_Call);
            else
            {
                // An empty property name sorts the items themselves, so the order comes from
                // ProgramListItem.CompareTo, which compares titles.
                if( m_container != null )
                    m_container.Items.SortDescriptions.Add( new SortDescription( "", ListSortDirection.Ascending ) );
            }
        }
    }
}
