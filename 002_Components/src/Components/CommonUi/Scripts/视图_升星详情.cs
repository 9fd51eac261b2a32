/*
 * Fills a scrolling list with what each star level of the selected animal grants. On each show the
 * list is rebuilt from scratch. For stars 1 to 5, a header row is added, followed by one row per
 * skill entry of that star. Rows of stars already reached get the second color pair. It needs
 * UiState.SelectedAnimal and a matching AnimalObject row; otherwise the list stays empty.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;

namespace Components.CommonUi.Scripts
{
  public class 视图_升星详情 : BaseViewModel<视图_升星详情>
  {
    public ObservableList<视图_升星详情.ItemViewModel> ItemViewModelList { get; set; } = new ObservableList<视图_升星详情.ItemViewModel>();

    public Color TextColor0;
    public Color OutlineColor0;
    public Color TextColor1;
    public Color OutlineColor1;
    public ScrollRect ScrollRect;
    private AnimalObject _meta;
    protected override void OnStart()
    {
    }

    protected override void OnShowStart()
    {
      // Scrolls back to the top, since a y of 1 in normalized coordinates is the top edge.
      ScrollRect.normalizedPosition = new Vector2(0, 1);
      ItemViewModelList.Clear();
      if (UiState.SelectedAnimal == null)
      {
        return;
      }

      _meta = MetaTable<AnimalObject>.ItemList.Where(p => p.Id == UiState.SelectedAnimal.AnimalType).FirstOrDefault();
      if (_meta == null)
      {
        return;
      }

      SetupStar(1, _meta.Star1);
      SetupStar(2, _meta.Star2);
      SetupStar(3, _meta.Star3);
      SetupStar(4, _meta.Star4);
      SetupStar(5, _meta.Star5);
    }
    /// <summary>
    /// A star counts as reached when the Star of the 视图_武将 instance is at least this number. For
    /// example, with Star 3, stars 1 to 3 use TextColor1/OutlineColor1 and stars 4 and 5 keep the
    /// first pair.
    /// </summary>
    private void SetupStar(int star, IEnumerable<ByteItem> items)
    {
     bool reached=  BaseViewModel<视图_武将>.Instance.Star >= star;

      
      ItemViewModel item0 = new ItemViewModel { Content = "升至" + star + "星" ,TextColor = TextColor0, OutlineColor = OutlineColor0};
      if (reached)
      {
        item0.TextColor = TextColor1;
        item0.OutlineColor = OutlineColor1;
      }
      ItemViewModelList.Add(item0);

      foreach (var item in items)
      {
        byte skillId = item.Id;
        var skillValue = item.V;
        // A skill entry with no matching SpellObject adds no row. A level other than 1, 2 or 3
        // gives a row with the name and level but no level text.
        SpellObject spellObject = MetaTable<SpellObject>.ItemList.Where(p => p.Id == skillId).FirstOrDefault();
        if (spellObject != null)
        {
          var Content = spellObject.Name + skillValue + "级:";
          if (skillValue == 1)
          {
            Content += spellObject.Level1;
          }
          if (skillValue == 2)
          {
            Content += spellObject.Level2;
          }
          if (skillValue == 3)
          {
            Content += spellObject.Level3;
          }
          ItemViewModel item1 = new ItemViewModel { Content = Content,TextColor = TextColor0, OutlineColor = OutlineColor0 };
          if (reached)
          {
            item1.TextColor = TextColor1;
            item1.OutlineColor = OutlineColor1;
          }
          ItemViewModelList.Add(item1);
        }
      }
    }

    protected override void OnShowFinished()
    {
    }

    protected override void OnHideStart()
    {

    }

    protected override void OnHideFinished()
    {
    }

    /// <summary>
    /// One bindable row of the list: its text plus the colors chosen by SetupStar.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
      private Color _outlineColor;
      private Color _textColor;
      private string _content;
      public Color OutlineColor
      {
        get { return _outlineColor; }
        set { SetProperty(ref _outlineColor, value); }
      }
      public Color TextColor
      {
        get { return _textColor; }
        set { SetProperty(ref _textColor, value); }
      }
      public string Content
      {
        get { return _content; }
        set { SetProperty(ref _content, value); }
      }
    }

  }
}
