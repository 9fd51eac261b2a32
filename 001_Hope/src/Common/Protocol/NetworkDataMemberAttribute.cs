/*
 * Attribute giving a property its byte key and an Ignore flag for the serializers in this
 * namespace.
 */
using System;

namespace Hope.Common.Protocol
{
    public class NetworkDataMemberAttribute : Attribute
    {
        public byte Code { get; set; }

        public bool IsOptional { get; set; }

        public bool Ignore { get; set; }

        public string Name { get; set; }
    }
}
