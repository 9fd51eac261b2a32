/*
 * Help browser built from the HelpItemObject table. OnStart makes one CategoryViewModel for each
 * distinct category, in table order, and selects the first. Selecting a category (OnClickCategory)
 * clears the title selection, rebuilds TitleList from that category's items and selects the first
 * title. Selecting a title (OnClickTitle) sets Content and the selection flags. The static
 * Show(id) runs the same two steps for one item, then shows the view.
 */
using System.Collections.Generic;
using System.Linq;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Peppermint.DataBinding;
using UnityEngine;

public class 视图_帮助中心 : BaseViewModel<视图_帮助中心>
{
    public ObservableList<CategoryViewModel> CategoryList { get; set; } = new ObservableList<CategoryViewModel>();
    public ObservableList<TitleViewModel> TitleList { get; set; } = new ObservableList<TitleViewModel>();


    private string _content;

    [Bindable]
    public string Content
    {
        get { return _content; }
        set
        {
            SetProperty(ref _content, value);
        }
    }


    public class CategoryViewModel : BindableObject
    {
        private string _category;
        [Bindable]
        public string Category
        {
            get { return _category; }
            set
            {
                SetProperty(ref _category, value);
            }
        }

        private ICommand _clickCommand;
        [Bindable]
        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set
            {
                SetProperty(ref _clickCommand, value);
            }
        }

        private bool _selected;
        [Bindable]
        public bool Selected
        {
            get { return _selected; }
            set
            {
                SetProperty(ref _selected, value);
            }
        }
    }

    public class TitleViewModel : BindableObject
    {
        /// <summary>
        /// The table item behind this title; OnClickTitle reads its Content.
        /// </summary>
        public HelpItemObject Meta;

        private string _title;
        [Bindable]
        public string Title
        {
            get { return _title; }
            set
            {
                SetProperty(ref _title, value);
            }
        }

        private ICommand _clickCommand;
        [Bindable]
        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set
            {
                SetProperty(ref _clickCommand, value);
            }
        }

        private bool _selected;
        [Bindable]
        public bool Selected
        {
            get { return _selected; }
            set
            {
                SetProperty(ref _selected, value);
            }
        }

        public TitleViewModel(HelpItemObject meta)
        {
            Meta = meta;
            Title = meta.Title;
        }
    }

    protected override void OnStart()
    {
        var added = new List<string>();

        foreach (var helpItem in MetaTable<HelpItemObject>.ItemList)
        {
            // The added list skips repeated categories, so each category appears once, at the
            // position of its first item.
            if (!added.Contains(helpItem.Category))
            {
                added.Add(helpItem.Category);

                var cvm = new CategoryViewModel
                {
                    Category = helpItem.Category
                };
                // cvm is declared inside the loop, so each command captures its own category.
                cvm.ClickCommand = new DelegateCommand(() => OnClickCategory(cvm));


                CategoryList.Add(cvm);
            }
        }

        var first = CategoryList.FirstOrDefault();
        if (first != null)
        {
            OnClickCategory(first);
        }

    }

    /// <summary>
    /// The steps run in order: category, then title, then show. Any failed lookup returns without
    /// showing the view. Categories come from OnStart, so until OnStart has run the category lookup
    /// finds nothing.
    /// </summary>
    public static void Show(int id)
    {

        var item = MetaTable<HelpItemObject>.ItemList.FirstOrDefault(p => p.Id == id);

        if (item == null) return;

        var vm = Instance.CategoryList.FirstOrDefault(p => p.Category == item.Category);
        if (vm == null) return;

        Instance.OnClickCategory(vm);

        // The title is matched by text, so if a category holds two items with the same title, the
        // first one is selected.
        var titleVM = Instance.TitleList.FirstOrDefault(p => p.Title == item.Title);
        if (titleVM == null) return;
        Instance.OnClickTitle(titleVM);

        Instance.View.Show(false);

    }

    private void OnClickCategory(CategoryViewModel cvm)
    {
        // Clearing every flag first keeps exactly one category marked as selected.
        foreach (var vm in CategoryList)
        {
            vm.Selected = false;
        }

        cvm.Selected = true;

        // Each category switch replaces the title list with fresh view models and commands.
        TitleList.Clear();
        foreach (var helpItem in MetaTable<HelpItemObject>.ItemList)
        {
            if (helpItem.Category != cvm.Category)
            {
                continue;
            }

            var svm = new TitleViewModel(helpItem);
            svm.ClickCommand = new DelegateCommand(() => OnClickTitle(svm));

            TitleList.Add(svm);
        }

        // An empty category leaves Content unchanged.
        var first = TitleList.FirstOrDefault();
        if (first != null)
        {
            OnClickTitle(first);
        }
    }

    private void OnClickTitle(TitleViewModel vm)
    {
        Instance.Content = vm.Meta.Content;

        foreach (var t in TitleList)
        {
            t.Selected = false;
        }

        vm.Selected = true;
    }



    protected override void OnShowStart()
    {
        
    }

    protected override void OnShowFinished()
    {
    
    }

    protected override void OnHideStart()
    {
   
    }
    protected override void OnHideFinished() { }
}
