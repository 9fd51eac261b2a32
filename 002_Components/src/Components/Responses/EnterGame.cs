/*
 * Defines the client response types, each a ResponseComponent whose Invoke runs its reaction.
 * Properties carry a NetworkDataMember byte code naming the parameter they hold. Codes are
 * numbered per class, so code 1 means different data in different classes. Market and listing
 * responses pass themselves to a view model's static Instance, the unified-order response goes to
 * PayController, and the rest have empty Invoke bodies.
 */
using ExitGames.Client.Photon;

using Hope.Common;
using Hope.Components.Responses;
using UnityEngine;
using Components.CommonUi.Scripts;
using Hope.Common.Protocol;
using System.Collections.Generic;
using MongoDB.Bson;

namespace Components.Responses
{
    public class EnterGame : ResponseComponent
    {
        public override void Invoke()
        {
            GameLog.Info("EnterGame success");
        }
    }
    public class ActivityListResponse : ResponseComponent
    {
        [NetworkDataMember(Code = (byte)1)]
        public List<Dictionary<byte, object>> RankList { get; set; }

        public override void Invoke()
        {
        }

    }
    public class ListSellerAvailableItemsResponse : ResponseComponent
    {
        [NetworkDataMember(Code = (byte)1)]
        public List<Dictionary<byte, object>> ItemList { get; set; }

        /// <summary>
        /// SellerAvailablePropsViewModel.Instance handles both this list and SellToMarketResponse,
        /// so it must be set before either response is invoked, or Invoke throws.
        /// </summary>
        public override void Invoke()
        {
            SellerAvailablePropsViewModel.Instance.OnListResponse(this);
        }
    }
    //回复服务器 出售列表
    public class ListSellerOnSaleItemsResponse : ResponseComponent
    {
        [NetworkDataMember(Code = (byte)1)]
        public List<Dictionary<byte, object>> ItemList { get; set; }

        public override void Invoke()
        {
            // 重新上架视图.Instance receives three responses: this list, ReSellToMarketResponse and
            // RetrieveFromMarketResponse.
            重新上架视图.Instance.OnListResponse(this);
        }
    }
    public class SellToMarketResponse : ResponseComponent
    {
        public override void Invoke()
        {
            SellerAvailablePropsViewModel.Instance.OnSellResponse(this);
        }
    }

    public class ReSellToMarketResponse : ResponseComponent
    {
        public override void Invoke()
        {
            重新上架视图.Instance.OnSellResponse(this);
        }
    }

    public class RetrieveFromMarketResponse : ResponseComponent
    {
        public override void Invoke()
        {
            重新上架视图.Instance.OnRetrieveResponse(this);
        }
    }

    public class GetMarketItemDetailResponse : ResponseComponent
    {
        /// <summary>
        /// Codes 1–4 carry the listing id, item meta id, amount and price handed to
        /// MarketItemDetailViewModel; BuyFromMarketResponse goes to the same view model.
        /// </summary>
        [NetworkDataMember(Code = (byte)1)]
        public ObjectId Id { get; set; }

        [NetworkDataMember(Code = (byte)2)]
        public int PropMetaId { get; set; }

        [NetworkDataMember(Code = (byte)3)]
        public int Amount { get; set; }

        [NetworkDataMember(Code = (byte)4)]
        public int Price { get; set; }

        public override void Invoke()
        {
            MarketItemDetailViewModel.Instance.OnResponse(this);
        }
    }
    public class BuyFromMarketResponse : ResponseComponent
    {
        public override void Invoke()
        {
            MarketItemDetailViewModel.Instance.OnBuyResponse(this);
        }
    }

    public class PayUnifiedOrderResponse : ResponseComponent
    {
        /// <summary>
        /// 获取微信下单支付参数
        /// </summary>
        [NetworkDataMember(Code = 1)]
        public string PrepayId { get; set; }

        [NetworkDataMember(Code = 2)]
        public string Package { get; set; }

        [NetworkDataMember(Code = 3)]
        public string Noncestr { get; set; }

        [NetworkDataMember(Code = 4)]
        public string Timestamp { get; set; }

        [NetworkDataMember(Code = 5)]
        public string Sign { get; set; }

        /// <summary>
        /// Forwards all five string parameters, codes 1–5, unchanged to the static
        /// PayController.UnifiedOrderResponse.
        /// </summary>
        public override void Invoke()
        {
            PayController.UnifiedOrderResponse(this);
        }
    }

    public class PayOrderQueryResponse : ResponseComponent
    {
        public override void Invoke()
        {

        }
    }

    public class PropAction : ResponseComponent
    {

        /// <summary>
        /// Carries only an item id under code 1; Invoke does nothing with it.
        /// </summary>
        [NetworkDataMember(Code = 1)]
        public ObjectId Id { get; set; }

        public override void Invoke()
        {

        }
    }

    public class PropDetail : ResponseComponent
    {
        public override void Invoke()
        {
        }
    }

    //背包操作
    public class PropList : ResponseComponent
    {
        /// <summary>
        /// Initialised to an empty list, so Props is non-null even if code 1 is never assigned.
        /// </summary>
        [NetworkDataMember(Code = 1)]
        public List<Dictionary<byte, object>> Props { get; set; } = new List<Dictionary<byte, object>>();

        /// <summary>
        /// Codes 2–6 each hold the ObjectId for one slot: weapon, hat, clothes, shoe and necklace.
        /// </summary>
        [NetworkDataMember(Code = 2)]
        public ObjectId Weapon { get; set; }

        [NetworkDataMember(Code = 3)]
        public ObjectId Hat { get; set; }

        [NetworkDataMember(Code = 4)]
        public ObjectId Clothes { get; set; }

        [NetworkDataMember(Code = 5)]
        public ObjectId Shoe { get; set; }

        [NetworkDataMember(Code = 6)]
        public ObjectId Necklace { get; set; }

        public override void Invoke()
        {
        }
    }

    public class ShopBuy : ResponseComponent
    {
        public override void Invoke()
        {
        }
    }
}
