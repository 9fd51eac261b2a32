/*
 * Holds the bindable display state of one stored animal, filled from a single DB record. The
 * constructor fixes Id, and Update reads level, type id, name and quality out of a byte-keyed
 * dictionary and copies them into bindable properties. It then looks up the AnimalObject meta row
 * by type id to fill the model, icon and country. The plain fields Meta, ModelMeta and
 * TeamPosition raise no change notifications, unlike the properties that go through SetProperty.
 */
using System.Collections.Generic;
using System.Linq;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;

namespace Assets.Scripts.视图
{
    /// <summary>
    /// 容器存储的动物类视图模型
    /// </summary>
    public class AnimalItemViewModel:BindableObject
    {
        /// <summary>
        /// Set by Update from the meta table, and null when no row matches the type id.
        /// </summary>
        public AnimalObject Meta;
        /// <summary>
        /// Only assigned when Meta is found, so after an Update with an unknown type id it still
        /// holds the model of the earlier animal.
        /// </summary>
        public ModelObject ModelMeta;
        /// <summary>
        /// A plain field, so changing it raises no binding notification; nothing in this class sets
        /// it.
        /// </summary>
        public TeamPositionCode TeamPosition;

        #region 属性定义
        private AnimalQualityTypeCode _quality;
        /// <summary>
        /// 动物品质
        /// </summary>
        public AnimalQualityTypeCode Quality
        {
            get { return _quality; }
            set { SetProperty(ref _quality, value); }
        }
        private ObjectId _id;
        public ObjectId Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        private CountryTypeCode _country;
        /// <summary>
        /// 动物国家
        /// </summary>
        public CountryTypeCode Country
        {
            get { return _country; }
            set { SetProperty(ref _country, value); }
        }
        private ICommand _clickCommand;
        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { SetProperty(ref _clickCommand, value); }
        }

        private bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set { SetProperty(ref _selected, value); }
        }

        private bool _active;
        public bool Active
        {
            get { return _active; }
            set { SetProperty(ref _active, value); }
        }

        private string _animalName;
        public string AnimalName
        {
            get { return _animalName; }
            set { SetProperty(ref _animalName, value); }
        }

        private string _modelName;
        public string ModelName
        {
            get { return _modelName; }
            set { SetProperty(ref _modelName, value); }
        }

        private int _animalType;
        public int AnimalType
        {
            get { return _animalType; }
            set { SetProperty(ref _animalType, value); }
        }

        private int _level;
        public int Level
        {
            get { return _level; }
            set { SetProperty(ref _level, value); }
        }

        private string _sprite;
        public string Sprite
        {
            get { return _sprite; }
            set { SetProperty(ref _sprite, value); }
        }

        private string _positionName;

        public string PositionName
        {
            get { return _positionName; }
            set { SetProperty(ref _positionName, value); }
        }

        private bool _isReady;
        public bool IsReady
        {
            get { return _isReady; }
            set { SetProperty(ref _isReady, value); }
        }

        private bool _isMajor;
        public bool IsMajor
        {
            get { return _isMajor; }
            set { SetProperty(ref _isMajor, value); }
        }

        private bool _isPlayerPosition;
        public bool IsPlayerPosition
        {
            get { return _isPlayerPosition; }
            set { SetProperty(ref _isPlayerPosition, value); }
        }
        #endregion

        public AnimalItemViewModel(ObjectId id)
        {
            Id = id;
        }
        
        /// <summary>
        /// 使用单条DB数据更新视图
        /// </summary>
        /// <param name="dic"></param>
        public void Update(Dictionary<byte, object> dic)
        {
            // The return values of TryReadDic are ignored, so a missing key leaves each local with
            // whatever TryReadDic writes to its out parameter, and that value is still copied to
            // the properties below.
            short animalTypeId;
            int livel;

            // Key 3 feeds Level, key 1 the animal type id, key 2 the name and key 30 the quality;
            // the type id is read as a short and widened to int for AnimalType.
            GameUtils.TryReadDic(dic, 3, out livel);
            GameUtils.TryReadDic(dic, 1, out animalTypeId);
            string name;
            GameUtils.TryReadDic(dic, 2, out name);
            AnimalQualityTypeCode quality;
            GameUtils.TryReadDic(dic, 30, out quality);

            Level = livel;
            AnimalType = animalTypeId;
            AnimalName = name;

            // Linear search over the whole meta list by type id: a record whose key 1 holds 5
            // picks the first AnimalObject with Id 5, and no match leaves Meta null.
            Meta = MetaTable<AnimalObject>.ItemList.FirstOrDefault(p => p.Id == animalTypeId);
            // When no meta row is found, ModelMeta, Sprite and Country keep the values of the
            // previous Update, while Level, AnimalType, AnimalName and Quality are still
            // overwritten.
            if(Meta != null)
            {
                ModelMeta = Meta.PrefabModel;
                Sprite = ModelMeta.IconPrefab;
                Country = Meta.Country;
            }
            Quality = quality;
        }
    }
}
