/*
 * Stores one persisted record that holds a list of ObjectId values, and that list starts empty
 * rather than null.
 */
using Hope.Common.Header;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Hope.Common.Model
{
    public class MarketFavoriteEntity : EntityBase
    {
        /// <summary>
        /// 收藏的
        /// </summary>
        public List<ObjectId> FavoriteList { get; set; } = new List<ObjectId>();
    }
}
