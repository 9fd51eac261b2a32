/*
 * Plain message and title pair, both auto-properties, null by default.
 */
namespace Hope.Client.Common.OperationModel
{
    /// <summary>
    /// test
    /// </summary>
    public class MyEvent 
    {
        public string Message { get; set; }
        public string Title { get; set; }
    }
}
