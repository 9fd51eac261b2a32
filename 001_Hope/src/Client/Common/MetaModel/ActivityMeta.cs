/*
 * Metadata subtype adding nothing to MetaBase's id, name and desc.
 */
namespace Hope.Client.Common.MetaModel
{
    public class ActivityMeta : MetaBase
    {
    }
}
