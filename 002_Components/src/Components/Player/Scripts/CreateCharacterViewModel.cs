/*
 * Runs the character-creation screen. Init builds one selectable item for each enabled character
 * record. Selecting an item, by clicking it, stepping with next or previous, or picking a race or
 * gender, copies that record's name, description, skill and race texts into bindable properties
 * and swaps the preview model in ModelContainer. Start creates the commands and registers the
 * object as a binding source. The create button sends the chosen character id and the typed name
 * to the server, then stays disabled until the CreatePlayer response arrives.
 */
using System.Collections;
using System.Linq;
using Code;
using Components.IPL.Scripts;
using Components.Player.Scripts;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AI;
using UnityEngine.UI;

namespace Components.Player.Scripts
{
    public class CreateCharacterViewModel : BindableMonoBehaviour
    {
        /// <summary>
        /// Set in Awake to the most recent instance, so other code can reach it before this
        /// object's Start has run.
        /// </summary>
        public static CreateCharacterViewModel Instance;

        /// <summary>
        /// The item last passed to OnClickItem with a non-null value. Next and previous stepping
        /// look up its index in ViewModelList. It stays null until Init selects the first item.
        /// </summary>
        ItemViewModel currentVm;

        /// <summary>
        /// Holds one entry for each enabled character record and is rebuilt by each Init call.
        /// </summary>
        public ObservableList<ItemViewModel> ViewModelList { get; set; } = new ObservableList<ItemViewModel>();

        
        public Button CreateButton;
        public Transform ModelContainer;

        /// <summary>
        /// The model accepted from the latest completed load; OnCreateModel positions it and sets
        /// its layer.
        /// </summary>
        GameObject currentModel;

        /// <summary>
        /// Counts model loads. Each OnClickItem call takes the next value, and a completing load
        /// whose captured value no longer matches releases its instance.
        /// </summary>
        int modelLoadVersion;

        #region SomeField
        
        #region CharacterName
        /// <summary>
        /// 保存角色的名字
        /// </summary>
        string _characterName;
        #endregion


        #region CharacterDesc

        /// <summary>
        /// 角色说明
        /// </summary>
        string _characterDesc;

        #endregion
        
        #region Gender

        /// <summary>
        /// 选择的性别
        /// </summary>
        GenderTypeCode _gender;

        #endregion


        #region Race

        /// <summary>
        /// 选择角色的种族
        /// </summary>
        RaceTypeCode _race;

        #endregion

        #region PlayerName

        /// <summary>
        /// 玩家输入的名字
        /// </summary>
        string _playerName;

        #endregion

        #region Race1Desc
        /// <summary>
        /// 种族1的描述
        /// </summary>
        string _raceDesc1;

        #endregion

        #region Race2Desc
        /// <summary>
        /// 种族2的描述
        /// </summary>
        string _raceDesc2;

        #endregion

        #region Race3Desc
        /// <summary>
        /// 种族3的描述
        /// </summary>
        string _raceDesc3;

        #endregion

        #region Race4Desc
        /// <summary>
        /// 种族4的描述
        /// </summary>
        string _raceDesc4;

        #endregion

        #region Skill1Name
        /// <summary>
        /// 技能1名称
        /// </summary>
        string _spell1Name;
        #endregion
        #region Skill1Desc

        /// <summary>
        /// 技能1描述
        /// </summary>
        string _spell1Desc;

        #endregion


        #region Skill2Name
        /// <summary>
        /// 技能2名称
        /// </summary>
        string _spell2Name;
        #endregion

        #region Skill2Desc

        /// <summary>
        /// 技能2描述
        /// </summary>
        string _spell2Desc;

        #endregion

        /// <summary>
        /// 当前选择的种族
        /// </summary>
        RaceTypeCode _currentRace = RaceTypeCode.Factory;

        /// <summary>
        /// 当前选择的性别
        /// </summary>
        GenderTypeCode _currentGender = GenderTypeCode.Boy;

        byte skillId;
        
        /// <summary>
        /// Id of the selected record, set in OnClickItem and sent as the first parameter of the
        /// CreatePlayer request.
        /// </summary>
        byte characterId;

        
        /// <summary>
        /// 当前选择的种族
        /// </summary>
        public RaceTypeCode CurrentRace
        {
            // OnClickItem keeps this in step with the selected record, and OnClickGender reads it
            // so that a gender switch stays within the same race.
            get => _currentRace;
            set => SetProperty(ref _currentRace, value);
        }

        /// <summary>
        /// 当前选择的性别
        /// </summary>
        public GenderTypeCode CurrentGender
        {
            // OnClickRace reads this in the same way, so that a race switch keeps the current
            // gender.
            get => _currentGender;
            set => SetProperty(ref _currentGender, value);
        }

        /// <summary>
        /// 保存角色的名字
        /// </summary>
        public string CharacterName
        {
            get => _characterName;
            set => SetProperty(ref _characterName, value);
        }

        /// <summary>
        /// 设置角色说明
        /// </summary>
        public string CharacterDesc
        {
            get => _characterDesc;
            set => SetProperty(ref _characterDesc, value);
        }

        /// <summary>
        /// 选择的性别
        /// </summary>
        public GenderTypeCode Gender
        {
            // Only SetCharacter writes this; OnClickItem updates CurrentGender instead.
            get => _gender;
            set => SetProperty(ref _gender, value);
        }

        /// <summary>
        /// 选择角色的种族
        /// </summary>
        public RaceTypeCode Race
        {
            get => _race;
            set => SetProperty(ref _race, value);
        }

        /// <summary>
        /// 玩家输入的名字
        /// </summary>
        public string PlayerName
        {
            get => _playerName;
            set => SetProperty(ref _playerName, value);
        }

        #region 种族描述

        /// <summary>
        /// 种族1的描述
        /// </summary>
        public string RaceDesc1
        {
            get => _raceDesc1;
            set => SetProperty(ref _raceDesc1, value);
        }

        /// <summary>
        /// 种族2的描述
        /// </summary>
        public string RaceDesc2
        {
            get => _raceDesc2;
            set => SetProperty(ref _raceDesc2, value);
        }

        /// <summary>
        /// 种族3的描述
        /// </summary>
        public string RaceDesc3
        {
            get => _raceDesc3;
            set => SetProperty(ref _raceDesc3, value);
        }

        /// <summary>
        /// 种族4的描述
        /// </summary>
        public string RaceDesc4
        {
            get => _raceDesc4;
            set => SetProperty(ref _raceDesc4, value);
        }

        #endregion

        /// <summary>
        /// 技能1名称
        /// </summary>
        public string Spell1Name
        {
            get => _spell1Name;
            set => SetProperty(ref _spell1Name, value);
        }

        /// <summary>
        /// 技能1描述
        /// </summary>
        public string Spell1Desc
        {
            get => _spell1Desc;
            set => SetProperty(ref _spell1Desc, value);
        }

        /// <summary>
        /// 技能2名称
        /// </summary>
        public string Spell2Name
        {
            get => _spell2Name;
            set => SetProperty(ref _spell2Name, value);
        }

        /// <summary>
        /// 技能2描述
        /// </summary>
        public string Spell2Desc
        {
            get => _spell2Desc;
            set => SetProperty(ref _spell2Desc, value);
        }

        /// <summary>
        /// Backing fields for the bindable command properties further down, which Start fills in.
        /// </summary>
        private ICommand _lastCommand;

        private ICommand _nextCommand;

        private ICommand _race1Command;


        private ICommand _race2Command;


        private ICommand _race3Command;


        private ICommand _race4Command;


        private ICommand _sex1Command;


        private ICommand _sex2Command;


        private ICommand _backHomeCommand;
        
        #endregion
        
        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            // The listener is added here and removed in OnDestroy, so CreatePlayer responses reach
            // this object only while it exists.
            NetworkFactory.AddResponseListener(OperationCode.CreatePlayer,OnCreatePlayerResponse);

            // Each race and gender command closes over a fixed enum value: Race1 picks Elf, Race2
            // picks Factory, Sex1 picks Boy and Sex2 picks Girl.
            BackHomeCommand = new DelegateCommand(OnClickBackHome);
            
            LastCommand = new DelegateCommand(OnClickLastCommand);
            NextCommand = new DelegateCommand(OnClickNextCommand);

            Race1Command = new DelegateCommand(() =>
            {
                OnClickRace(RaceTypeCode.Elf);
            });

            Race2Command = new DelegateCommand(() =>
            {
                OnClickRace(RaceTypeCode.Factory);
            });
            
            Sex1Command = new DelegateCommand(() =>
            {
                OnClickGender(GenderTypeCode.Boy);
            });
            
            Sex2Command = new DelegateCommand(() =>
            {
                OnClickGender(GenderTypeCode.Girl);
            });
            
            
            // Registering under this name lets bindings look up this object, and it happens before
            // any of the properties below are assigned.
            BindingHelper.AddSource("CreateCharacterViewModel", this);
            // These fixed texts are assigned before Init, which replaces them with the first
            // character's skill and race texts.
            Spell1Name = "横扫千军";
            Spell1Desc = "连续攻击敌方三个目标,对每个目标造成100%物理伤害";
            
            Spell2Name = "开山斩";
            Spell2Desc = "对敌方一个目标连续造成三次200%物理伤害";
            
            RaceDesc1 = "法术伤害";
            RaceDesc2 = "阁下何不乘风起，扶摇直上九万里";


            RaceDesc3 = "群体法术伤害";
            RaceDesc4 = "天生具有超强的法术操控能力，群体伤害的王者";

            // Init selects the first character, which overwrites the skill and race texts assigned
            // just above it.
            Init();
        }

        private void OnDestroy()
        {
            NetworkFactory.RemoveResponseListener(OperationCode.CreatePlayer, OnCreatePlayerResponse);
        }

        public void LoadCsv()
        {
            // The coroutine runs on this MonoBehaviour, so it stops if this object is destroyed or
            // its GameObject is deactivated.
            StartCoroutine(CSVManager.Instance.LoadAllCsv());
        }

        public void Init()
        {
            // Clearing first lets Init run again without duplicating entries.
            ViewModelList.Clear();
            // Only records with Enable set become choices. The list keeps the table's order, and
            // that order decides next and previous stepping.
            var metaList = MetaTable<CharacterObject>.ItemList.Where(p=>p.Enable).ToList();
            
            foreach (var item in metaList)
            {
                Debug.LogFormat("item name = "+item.ModelMeta.Name);
                ItemViewModel vm = new ItemViewModel(item);
                // vm is declared inside the loop, so each command's closure captures its own item
                // rather than the last one.
                vm.ClickCommand = new DelegateCommand(() =>
                {
                    OnClickItem(vm);
                });
                         
                ViewModelList.Add(vm);
            }
            // Init re-enables the create button, undoing any disable left by an earlier
            // submission.
            CreateButton.enabled = true;
            CreateButton.interactable = true;
            // If no record is enabled, FirstOrDefault gives null and OnClickItem returns at once,
            // leaving the texts and the model unchanged.
            var firstItem = ViewModelList.FirstOrDefault();
            OnClickItem(firstItem);
        }


        void OnClickItem(ItemViewModel vm)
        {
            // Null arrives when Init finds no items, or when OnClickRace or OnClickGender finds no
            // record for the requested race and gender pair; nothing changes then.
            if (vm == null) return;
            currentVm = vm;
            CurrentGender = vm.Meta.Gender;
            CurrentRace = vm.Meta.Race;
            Race = vm.Meta.Race;
            
            // Clearing every flag before setting one keeps exactly one item marked as selected.
            foreach (var itemViewModel in ViewModelList)
            {
                itemViewModel.Selected = false;
            }

            vm.Selected = true;
            characterId = vm.Meta.Id;
            CharacterName = vm.Meta.CharacterName;
            CharacterDesc = vm.Meta.Desc;
            // Only the Level1 text of each skill is shown.
            Spell1Name = vm.Meta.Skill1.Name;
            Spell1Desc = vm.Meta.Skill1.Level1;
                    
            Spell2Name = vm.Meta.Skill2.Name;
            Spell2Desc = vm.Meta.Skill2.Level1;
                    
            RaceDesc1 = vm.Meta.RaceDesc1;
            RaceDesc2 = vm.Meta.RaceDesc2;
            RaceDesc3 = vm.Meta.RaceDesc3;
            RaceDesc4 = vm.Meta.RaceDesc4;
            
            var models = ModelContainer.transform;
            // Destroy is deferred until after the current Update loop, so the old children still
            // exist for the rest of this call.
            foreach (Transform model in models)
            {
                Destroy(model.gameObject);
            }
            // Several fast clicks each start a load; only the load from the latest click keeps its
            // model, and earlier ones release theirs when they finish.
            int version = ++modelLoadVersion;
            // The two flags place the instance under ModelContainer keeping its world-space
            // placement, and track the handle so that ReleaseInstance can free it through the
            // GameObject.
            var prefab = Addressables.InstantiateAsync(vm.Meta.ModelMeta.ModelPrefab, ModelContainer,true,true);
           

            prefab.Completed += obj =>
            {
                // For example, clicks on A and then B produce versions 1 and 2. If A's load
                // finishes after B's click, 1 does not equal 2, so A's instance is released
                // instead of shown.
                if (version != modelLoadVersion)
                {
                    Addressables.ReleaseInstance(obj.Result);
                    return;
                }

                // currentModel points at the model from the latest click.
                currentModel = obj.Result;

                // The coroutine applies the model's placement once the frame has ended.
                StartCoroutine(OnCreateModel(obj.Result));
            };
        }
        
        /// <summary>
        /// 创建角色模型
        /// </summary>
        void SetCharacter(CharacterObject meta)
        {
            Gender = meta.Gender;
            Race = RaceTypeCode.Elf;
            var modelMeta = meta.ModelMeta;
            
            var models = ModelContainer.transform;
            foreach (Transform model in models)
            {
                Destroy(model.gameObject);
            } 
            var prefab = Addressables.InstantiateAsync("Address/" + modelMeta.ModelPrefab, ModelContainer,true);
        }

        IEnumerator OnCreateModel(GameObject obj)
        {
            // Resumes after this frame has rendered, so the adjustments below show from the next
            // frame.
            yield return new WaitForEndOfFrame();
            // Zeroing all three Euler components resets the instance to the identity rotation
            // before CharacterModel.SetAngle turns it to 180.
            var angle = obj.transform.rotation.eulerAngles;
            angle.x = 0;
            angle.y = 0;
            angle.z = 0;
            obj.transform.rotation = Quaternion.Euler(angle);

            obj.GetComponent<CharacterModel>().SetAngle(180,false);
            // A zero local position centres the model on ModelContainer.
            currentModel.transform.localPosition = Vector3.zero;
            
            // The MmoItem layer is looked up by name, so it must exist in the project's layer
            // settings.
            SetLayerRecursively(currentModel,LayerMask.NameToLayer("MmoItem"));
        }

        public static void SetLayerRecursively(GameObject go, int layerNumber)
        {
            // Passing true includes inactive children and the root itself, so every object in the
            // hierarchy gets the layer.
            foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
            {
                trans.gameObject.layer = layerNumber;
            }
        }

        #region BackHomeCommand

        public ICommand BackHomeCommand
        {
            get => _backHomeCommand;
            set => SetProperty(ref _backHomeCommand, value);
        }

        #endregion

        #region LastCommand

        public ICommand LastCommand
        {
            get => _lastCommand;
            set => SetProperty(ref _lastCommand, value);
        }

        #endregion

        #region NextCommand

        public ICommand NextCommand
        {
            get => _nextCommand;
            set => SetProperty(ref _nextCommand, value);
        }

        #endregion

        #region Race1Command

        public ICommand Race1Command
        {
            get => _race1Command;
            set => SetProperty(ref _race1Command, value);
        }

        #endregion

        #region Race2Command

        public ICommand Race2Command
        {
            get => _race2Command;
            set => SetProperty(ref _race2Command, value);
        }

        #endregion

        #region Race3Command

        public ICommand Race3Command
        {
            get => _race3Command;
            set => SetProperty(ref _race3Command, value);
        }
        #endregion

        #region Race4Command

        public ICommand Race4Command
        {
            get => _race4Command;
            set => SetProperty(ref _race4Command, value);
        }

        #endregion

        #region Sex1Command

        public ICommand Sex1Command
        {
            get => _sex1Command;
            set => SetProperty(ref _sex1Command, value);
        }

        #endregion

        #region Sex2Command

        public ICommand Sex2Command
        {
            get => _sex2Command;
            set => SetProperty(ref _sex2Command, value);
        }

        #endregion

        /// <summary>
        /// 下一个角色
        /// </summary>
        void OnClickNextCommand()
        {
            // With three items and the current one at index 2, nextIndex 3 exceeds 2 and wraps to
            // 0. If currentVm is not in the list, IndexOf gives -1 and stepping starts at index 0.
            int index =  ViewModelList.IndexOf(currentVm);
            int nextIndex = index + 1;
            if (nextIndex > ViewModelList.Count - 1)
            {
                nextIndex = 0;
            }
            
            Debug.LogFormat("index={0} nextIndex is {1}", index, nextIndex);
            ItemViewModel vm = ViewModelList[nextIndex];
            OnClickItem(vm);
        }
    
        /// <summary>
        /// 上一个角色
        /// </summary>
        void OnClickLastCommand()
        {
            // From index 0, lastIndex -1 wraps to Count - 1. If currentVm is missing, -1 gives -2,
            // which also wraps to the last item.
            int index = ViewModelList.IndexOf(currentVm);
            int lastIndex = index - 1;
            if (lastIndex < 0)
            {
                lastIndex = ViewModelList.Count - 1;
            }
            
            Debug.LogFormat("index={0} lastIndex is {1}", index, lastIndex);
            ItemViewModel vm = ViewModelList[lastIndex];
            OnClickItem(vm);
        }

        /// <summary>
        /// 返回上一级
        /// </summary>
        void OnClickBackHome()
        {
            // Disconnects first, then loads HomeScene by name through SceneManager.
            NetworkFactory.Instance.Disconnect();
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("HomeScene");
        }

        /// <summary>
        /// One entry per record in ViewModelList. The constructor copies Name and Sprite from the
        /// record once, so later changes to Meta do not reach them.
        /// </summary>
        public class ItemViewModel : BindableObject
        {
            public CharacterObject Meta { get; set; }


            public ItemViewModel(CharacterObject meta)
            {
                Meta = meta;
                Name = Meta.CharacterName;
                // Sprite holds the record's IconPrefab value for the bound view.
                Sprite = Meta.ModelMeta.IconPrefab; 
            }

            bool _selected;
            ICommand _clickCommand;

            /// <summary>
            /// OnClickItem sets this and keeps only one item selected at a time.
            /// </summary>
            public bool Selected
            {
                get => _selected;
                set => SetProperty(ref _selected, value);
            }

            public ICommand ClickCommand
            {
                get => _clickCommand;
                set => SetProperty(ref _clickCommand, value);
            }

            private string _sprite;

            public string Sprite
            {
                get => _sprite;
                set => SetProperty(ref _sprite, value);
            }
            
            private string _name;

            public string Name
            {
                get => _name;
                set => SetProperty(ref _name, value);
            }
        }
        
        public void OnCreatePlayerResponse(OperationResponse response)
        {
            // On success the button stays disabled, so no second request can be sent. On any other
            // return code the button is re-enabled and the server's debug message is shown.
            if (response.ReturnCode == (short)ReturnCode.Ok)
            {
                TopMessageViewModel.Show("角色创建成功，请稍后");
            }
            else
            {
                CreateButton.enabled = true;
                CreateButton.interactable = true;
                TopMessageViewModel.Show(response.DebugMessage);
            }
        }

        public void OnClickCreateCharacter()
        {
            // Null and empty names are rejected here; names made only of whitespace pass this
            // check and go to the server.
            if (string.IsNullOrEmpty(PlayerName))
            {
                TopMessageViewModel.Show("名字不能为空");
                return;
            }
            
            // Disabling the button before sending blocks repeated requests until
            // OnCreatePlayerResponse or Init re-enables it. The request carries the character id
            // first, then the name.
            CreateButton.enabled = false;
            CreateButton.interactable = false;
            //发送创建角色协议
            NetworkFactory.SendOperation(OperationCode.CreatePlayer, new object[]{characterId, PlayerName});
        }

        public void BackToLevel0()
        {
            // Same disconnect as OnClickBackHome, but the home scene is loaded through
            // Addressables using the name from GameManager.Settings.
            NetworkFactory.Instance.Disconnect();
            Addressables.LoadSceneAsync(GameManager.Settings.HomeSceneName);
        }
        
        /// <summary>
        /// 选择种族按钮处理函数
        /// </summary>
        /// <param name="race"></param>
        void OnClickRace(RaceTypeCode race)
        {
            Debug.LogFormat("clicked race "+race.ToString());
            // Picks the first record of the requested race that keeps the current gender. If there
            // is no such record, vm is null and the selection stays unchanged.
            var vm = ViewModelList.FirstOrDefault(p=>p.Meta.Race == race && p.Meta.Gender == CurrentGender);
            OnClickItem(vm);
        }
        
        /// <summary>
        /// 选择性别按钮处理函数
        /// </summary>
        /// <param name="gender"></param>
        void OnClickGender(GenderTypeCode gender)
        {
            // Works like OnClickRace: it keeps CurrentRace and changes the gender.
            var vm = ViewModelList.FirstOrDefault(p=>p.Meta.Gender == gender && p.Meta.Race == CurrentRace);
            OnClickItem(vm);
        }
    }
}
