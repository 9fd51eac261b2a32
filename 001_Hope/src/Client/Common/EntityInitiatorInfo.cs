/*
 * Holds a collection name paired with an entity type and meta type.
 */
using Hope.Common.Header;
using System;

namespace Hope.Client.Common
{
    public class EntityInitiatorInfo
    {
        public string CollectionName;

        public Type EntityType;

        public Type MetaType;
    }
}
