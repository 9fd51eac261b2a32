/*
 * Defines three Doozy messages: hero path reached, worker start carrying a name, and character
 * ready carrying id, model type id, name and title. Each static Trigger copies its arguments into
 * a new instance, keeps it in a private static field and sends it.
 */
using Doozy.Engine;

public class HeroPathReachedEvent : Message
{
    private static HeroPathReachedEvent e;

    public static void Trigger()
    {
        e = new HeroPathReachedEvent();
        Send<HeroPathReachedEvent>(e);
    }
}

public class WorkerStartMessage : Message
{
    public string Name;
    
    private static WorkerStartMessage e;

    public static void Trigger(string name)
    {
        e = new WorkerStartMessage();
        e.Name = name;
        Send<WorkerStartMessage>(e);
    }
}

public class CharacterReadyMEssage : Message
{
    public MongoDB.Bson.ObjectId Id;
    public byte ModelTypeId;
    public string Name;
    public string Title;

    private static CharacterReadyMEssage e;

    public static void Trigger(MongoDB.Bson.ObjectId id, byte modelTypeId,string name,string title)
    {
        e = new CharacterReadyMEssage();
        e.Id = id;
        e.ModelTypeId = modelTypeId;
        e.Name = name;
        e.Title = title;
        Send<CharacterReadyMEssage>(e);
    }
}
