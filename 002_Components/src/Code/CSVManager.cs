using System.Collections;

namespace Code
{
    /// <summary>
    /// CSV table loader that character creation can start. The game's tables are Excel workbooks,
    /// which the patch screen already loads into the meta tables through MetaFactory.LoadStream,
    /// and the client ships no CSV file, so there is nothing left to read and the load completes at
    /// once.
    /// </summary>
    public class CSVManager
    {
        public static CSVManager Instance { get; } = new CSVManager();

        public IEnumerator LoadAllCsv()
        {
            yield break;
        }
    }
}
