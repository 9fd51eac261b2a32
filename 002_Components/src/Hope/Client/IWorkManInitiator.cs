namespace Hope.Client.Commands.Abstract
{
    /// <summary>
    /// Makes one kind of work man from its JSON data; WorkManInitiator&lt;T&gt; is the generic one.
    /// </summary>
    public interface IWorkManInitiator
    {
        WorkManBase CreateWorkMan(string jsonstring);
    }
}
