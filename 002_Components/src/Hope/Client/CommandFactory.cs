/*
 * Creates work objects from a string: WorkManInitiator builds its type argument with the
 * parameterless constructor and stores the string through Load, and the subclass's Invoke then
 * works on Data.
 */
using Hope.Client.Commands.Abstract;
using MongoDB.Bson;

namespace Hope.Client
{
    public abstract class WorkManBase
    {
        public string Data;

        public void Load(string jsonstring)
        {
            Data = jsonstring;
        }

        public abstract void Invoke();
    }

    public class WorkManInitiator<_WorkMan> : IWorkManInitiator where _WorkMan : WorkManBase, new()
    {
        public WorkManBase CreateWorkMan(string jsonstring)
        {
            _WorkMan p = new _WorkMan();
            p.Load(jsonstring);
            return p;
        }
    }
}
