/*
 * Shows popups for newly obtained animals, one at a time. An incoming event pushes the type id
 * and, if nothing is on screen, pops an id and displays it at once. Each OK click pops the next id
 * or, when none remain, clears the current id and hides the view. SetupAnimal fills the name,
 * quality, model and Star0 spell list from metadata and sets HasNext from what is still waiting.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.视图;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


    public class 视图_获得武将提示 : BaseViewModel<视图_获得武将提示>
    {
        /// <summary>
        /// The stack is last in, first out. If A is showing and B then C arrive, OK shows C before
        /// B.
        /// </summary>
        protected Stack<short> _animalList = new Stack<short>();
        
        /// <summary>
        /// Zero means no popup is on screen. It decides whether an incoming event displays
        /// immediately or only waits in the stack.
        /// </summary>
        private short _currentAnimalId;

        public ObservableList<AnimalSpellViewModel> FixSpellList { get; set; } = new ObservableList<AnimalSpellViewModel>();
        [Observable]
        private CountryTypeCode _country;

        public CountryTypeCode Country
        {
            get => _country;
            set => SetProperty(ref _country, value);
        }

        private AnimalObject _animalMeta;

        private ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }

        private string _animalName;

        public string AnimalName
        {
            get => _animalName;
            set => SetProperty(ref _animalName, value);
        }


        private string _animalDesc;

        public string AnimalDesc
        {
            get => _animalDesc;
            set => SetProperty(ref _animalDesc, value);
        }

        private string _modelName;

        public string ModelName
        {
            get => _modelName;
            set => SetProperty(ref _modelName, value);
        }

        private AnimalQualityTypeCode _quality;

        public AnimalQualityTypeCode Quality
        {
            get => _quality;
            set => SetProperty(ref _quality, value);
        }


        private bool _hasNext;

        public bool HasNext
        {
            get => _hasNext;
            set => SetProperty(ref _hasNext, value);
        }

        private bool _realAnimal;

        public bool RealAnimal
        {
            get => _realAnimal;
            set => SetProperty(ref _realAnimal, value);
        }
        
        void OnEnable()
        {
            NetworkFactory.AddSubEventListener(SubEventCode.提示_获得武将,提示_获得武将);
            NetworkFactory.AddSubEventListener(SubEventCode.里程碑_招募第一个武将, 里程碑_招募第一个武将);
            
        }
        void OnDisable()
        {
            NetworkFactory.RemoveSubEventListener(SubEventCode.提示_获得武将, 提示_获得武将);
            NetworkFactory.RemoveSubEventListener(SubEventCode.里程碑_招募第一个武将, 里程碑_招募第一个武将);
        }
        
        private void 里程碑_招募第一个武将(EventData response)
        {
            Debug.LogFormat("里程碑_招募第一个武将");
            // Only sets the flag and leaves the stack and the current popup unchanged.
            RealAnimal = true;
        }

        private void 提示_获得武将(EventData response)
        {
            short animalTypeId;
            GameUtils.TryReadDic(response.Parameters, 1, out animalTypeId);
            bool realAnimal;
            GameUtils.TryReadDic(response.Parameters, 2, out realAnimal);
            Debug.LogFormat("提示_获得武将 " + realAnimal);
            // When nothing is on screen, the id pushed here is popped straight back out, so the
            // stack stays empty and HasNext becomes false.
            _animalList.Push(animalTypeId);
            RealAnimal = realAnimal;
            if (_currentAnimalId == 0)
            {
                SetupAnimal(_animalList.Pop());
            }
        }
        
        /// <summary>
        /// Does nothing when no ids are waiting. Otherwise it pops the next id and displays it in
        /// place of the current one.
        /// </summary>
        public static void Show()
        {
            if (Instance._animalList.Count > 0)
            {
                Instance.OnClickOkCommand();
            }
        }
        
        protected override void OnStart()
        {
            ClickCommand = new DelegateCommand(OnClickOkCommand);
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

        protected override void OnHideFinished()
        {
            
        }

        /// <summary>
        /// 显示下一个武将
        /// </summary>
        void OnClickOkCommand()
        {
            if (_animalList.Count > 0)
            {
                var id = _animalList.Pop();
                UnityEngine.Debug.LogFormat($"----- 开始显示武将 "+id);
                SetupAnimal(id);
                return;
            }

            // Resetting to 0 lets the next incoming event display at once.
            _currentAnimalId = 0;
            View.Hide(true);
        }

        public void SetupAnimal(short animalTypeId)
        {
            _currentAnimalId = animalTypeId;
            View.Show(false);
            // Runs after the current id has been popped, so HasNext reflects only the ids still
            // waiting.
            if (_animalList.Count > 0)
            {
                HasNext = true;
            }
            else
            {
                HasNext = false;
            }
            _animalMeta = MetaTable<AnimalObject>.ItemList.FirstOrDefault(p => p.Id == animalTypeId);
            // For an unknown id the view still shows, but it keeps the previous animal's fields
            // and spells.
            if (_animalMeta != null)
            {
                ModelName = _animalMeta.PrefabModel.Name;
                AnimalDesc = _animalMeta.Quality.ToString();
                AnimalName = _animalMeta.AnimalName;
                Quality = _animalMeta.Quality;

                FixSpellList.Clear();
                // Each Star0 entry supplies a spell Id and a level in V. Entries with no matching
                // SpellObject are skipped.
                foreach (var item in _animalMeta.Star0)
                {
                    var spell = MetaTable<SpellObject>.ItemList.FirstOrDefault(p => p.Id == item.Id);
                    if (spell != null)
                    {
                        var vm = new AnimalSpellViewModel(item.Id)
                        {
                            Sprite = spell.Icon,
                            Level = item.V
                        };
                        FixSpellList.Add(vm);
                    }
                }
            }
            
            
        }
    }
