/*
 * Drives one on-map unit: it moves the unit with A* pathfinding toward a clicked point or a
 * followed transform, and keeps screen-space name, title, head-message labels and HP/MP bars
 * pinned above it. Awake must run first, because it fetches the path components and builds the
 * three label sets that later methods use. Text or fill values sent before their UI objects exist
 * are kept in each set's default field. LateUpdate moves every active label and bar to its slot's
 * projected screen position. The bars exist only after BattleInit, and SetHpBar and SetMpBar read
 * their sets, so BattleInit has to come before either call.
 */
using DG.Tweening;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Model;
using MongoDB.Bson;
using Pathfinding;
using UnityEngine;
using UnityEngine.UI;

namespace Components.Mmo.Scripts
{
    public class MmoItem : MonoBehaviour
    {
        /// <summary>
        /// Overwritten in Awake with the Animator found on Model, so any inspector value does not
        /// last.
        /// </summary>
        public Animator animator;
        public UnitAnimation3DController AnimationController;

        /// <summary>
        /// Must be assigned before Awake, which reads the Animator and animation controller from
        /// it. SetDestination also starts paths from this object's position rather than the root
        /// transform's.
        /// </summary>
        public GameObject Model;
        
        public ObjectId Id;
        public MmoTypeCode MmoType;
        public string Name1;
        public string Name2;
        public Color NameColor1 = Color.yellow;
        public Color NameColor2 = Color.red;
        public Color NeadColor1 = Color.red;

        public GameObject BarTemplate;
        public GameObject TextTemplate;

        /// <summary>
        /// Local offsets given to each label or bar set. The HP bar at 2.25 sits above the MP bar
        /// at 2, and the head text shares height 2 with the MP bar.
        /// </summary>
        private Vector3 NamePosition = new Vector3(0, 0.1f, -1.5f);
        private Vector3 TitlePosition = new Vector3(0, 0.1f, -0.8f);
        private Vector3 HeadPosition = new Vector3(0, 0.1f, 2f);
        private Vector3 HpBarPosition = new Vector3(0, 0.1f, 2.25f);
        private Vector3 MpBarPosition = new Vector3(0, 0.1f, 2f);
        
        /// <summary>
        /// Bundles one overhead label: the world slot it follows, the UI Text and RectTransform
        /// placed on screen, and DefaultValue, which holds text sent before Text exists.
        /// </summary>
        class TextSet
        {
            public GameObject Slot;
            public Vector3 LocalPosition;
            public string SlotName;
            public Text Text;
            public RectTransform RectTransform;
            public bool Active;
            public string AddressName;
            public string DefaultValue;
            public TextSet(string slotName,Vector3 position)
            {
                SlotName = slotName;
                LocalPosition = position;
            }
        }

        /// <summary>
        /// The bar counterpart of TextSet. DefaulValue holds a fill fraction from 0 to 1 sent
        /// before Bar exists.
        /// </summary>
        class BarSet
        {
            public GameObject Slot;
            public Vector3 LocalPosition;
            public string SlotName;
            public RectTransform RectTransform;
            public bool Active;
            public string AddressName;

            public Color Color;
            public BattleHealthBar Bar;
            public float DefaulValue;
            public BarSet(string slotName, Vector3 position,Color color)
            {
                SlotName = slotName;
                LocalPosition = position;
                Color = color;
            }

        }

        private TextSet _nameTextSet;
        private TextSet _titleTextSet;
        private TextSet _headTextSet;
        private BarSet _hpBarSet;
        private BarSet _mpBarSet;
        private Canvas _nameCanvas;
        private RectTransform _canvasRect;
        private CanvasScaler _canvasScaler;

        /// <summary>
        /// Gate that stops LateUpdate from touching bar sets. Only BattleInit sets these flags, and
        /// it creates the bar sets at the same time.
        /// </summary>
        private bool _showHp;
        private bool _showMp;

        public bool IsHero;

        public AIPath mmoPath;
        private Seeker seeker;

        /// <summary>
        /// While true, SetDestination returns at once and Update steers the agent toward
        /// followTarget.
        /// </summary>
        public bool isFollowUp = false;

        public Transform followTarget = null;

        /// <summary>
        /// Last HP value given to SetHpBar. SetHpBar subtracts it from the new value to return the
        /// change.
        /// </summary>
        private int _hp;
        private int _hpMax;
        private int _mp;
        private int _mpMax;

        /// <summary>
        /// Battle slot of this unit; only BattleInit writes it.
        /// </summary>
        public BattleUnitOrder UnitPosition { get; private set; }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            Debug.Log("OnTriggerEnter:" + collision.transform.name);
        }
        private void OnCollisionEnter2D(Collision2D collision)
        {
            Debug.Log("OnCollisionEnter2D:" + collision.transform.name);
        }

        /// <summary>
        /// Needs AIPath and Seeker on this GameObject. The added SimpleSmoothModifier
        /// post-processes the Seeker's paths. The label sets are built here because OnEnable, which
        /// runs right after Awake, and OnDisable and OnDestroy dereference them without null
        /// checks.
        /// </summary>
        public void Awake()
        {
            animator = Model.GetComponent<Animator>();
            AnimationController = Model.GetComponent<UnitAnimation3DController>();
            gameObject.AddComponent<SimpleSmoothModifier>();
            mmoPath = GetComponent<AIPath>();
            mmoPath.speed = 3;
            mmoPath.enableRotation = false;
            seeker = GetComponent<Seeker>();
            CreateCanvas();
            _nameTextSet = new TextSet("name",NamePosition);
            _titleTextSet = new TextSet("title",TitlePosition);
            _headTextSet = new TextSet("head",HeadPosition);
        }

        /// <summary>
        /// Shows the GameObject's name as the label until Init sets other text.
        /// </summary>
        public void Start()
        {
            SetupBattleMmoItem(gameObject.name, "称谓");
        }
        
        /// <summary>
        /// In follow mode the call is ignored and nothing is sent to the server. Otherwise the path
        /// is calculated before the agent is unstopped, and only then is the move sent.
        /// </summary>
        public void SetDestination(Vector targetPosition)
        {
            if (isFollowUp)
            {
                return;
            }
            // BlockUntilCalculated makes the path search finish within this call, so the agent has
            // a path before isStopped is cleared.
            seeker.StartPath(Model.transform.position, targetPosition.VectorToVector2()).BlockUntilCalculated();
            mmoPath.isStopped = false;

            // Sends the same target to the server as a MoveToRandom operation.
            NetworkFactory.SendOperation(OperationCode.MoveToRandom,targetPosition);
        }

        public void StartFollowUp(Transform target)
        {
            isFollowUp = true;
            followTarget = target;
        }

        /// <summary>
        /// Positive infinity is the value AIPath treats as having no destination. Without it the
        /// agent would keep heading for the last followed position.
        /// </summary>
        public void StopFollowUp()
        {
            isFollowUp = false;
            followTarget = null;
            mmoPath.destination = new Vector3(float.PositiveInfinity, float.PositiveInfinity,float.PositiveInfinity);
        }

        /// <summary>
        /// Passing true clears the current path, so the agent does not walk back toward the old
        /// route after the jump.
        /// </summary>
        public void Teleport(Vector3 position)
        {
            mmoPath.Teleport(position,true);
        }

        /// <summary>
        /// Copies the target's position every frame, so a moving target is tracked.
        /// </summary>
        void Update()
        {
            if (isFollowUp&&followTarget!=null&&mmoPath!=null)
            {
                mmoPath.destination = followTarget.position;
            }
        }

        /// <summary>
        /// Destroys each label and bar object that was created. The bar sets stay null unless
        /// BattleInit ran, so they need their own null check.
        /// </summary>
        public void OnDestroy()
        {
            if (_nameTextSet.Text!=null)
            {
                Destroy(_nameTextSet.Text.gameObject);
            }
            if (_titleTextSet.Text != null)
            {
                Destroy(_titleTextSet.Text.gameObject);
            }
            if (_headTextSet.Text != null)
            {
                Destroy(_headTextSet.Text.gameObject);
            }
            if (_hpBarSet != null&&_hpBarSet.Bar != null)
            {
                Destroy(_hpBarSet.Bar.gameObject);
            }
            if (_mpBarSet != null && _mpBarSet.Bar != null)
            {
                Destroy(_mpBarSet.Bar.gameObject);
            }
        }

        /// <summary>
        /// Hides every created label and bar with this component. OnEnable below shows them again.
        /// </summary>
        public void OnDisable()
        {
            bool isActive = false;
            if (_nameTextSet.Text != null)
            {
                _nameTextSet.Text.gameObject.SetActive(isActive);
            }
            if (_titleTextSet.Text != null)
            {
                _titleTextSet.Text.gameObject.SetActive(isActive);
            }
            if (_headTextSet.Text != null)
            {
                _headTextSet.Text.gameObject.SetActive(isActive);
            }
            if (_hpBarSet != null && _hpBarSet.Bar != null)
            {
                _hpBarSet.Bar.gameObject.SetActive(isActive);
            }

            if (_mpBarSet != null && _mpBarSet.Bar != null)
            {
                _mpBarSet.Bar.gameObject.SetActive(isActive);
            }
        }

        public void OnEnable()
        {
            bool isActive = true;
            if (_nameTextSet.Text != null)
            {
                _nameTextSet.Text.gameObject.SetActive(isActive);
            }
            if (_titleTextSet.Text != null)
            {
                _titleTextSet.Text.gameObject.SetActive(isActive);
            }
            if (_headTextSet.Text != null)
            {
                _headTextSet.Text.gameObject.SetActive(isActive);
            }
            if (_hpBarSet != null && _hpBarSet.Bar != null)
            {
                _hpBarSet.Bar.gameObject.SetActive(isActive);
            }

            if (_mpBarSet != null && _mpBarSet.Bar != null)
            {
                _mpBarSet.Bar.gameObject.SetActive(isActive);
            }
        }

        
        public void Init(string playerName, string playerTitle)
        {        
            SetupBattleMmoItem(playerName, playerTitle);
        }
      
        /// <summary>
        /// Stores the stats and builds fresh bar sets, then pushes the first fills. For example, hp
        /// 30 with hpMax 120 stores 0.25 in DefaulValue, since a new BarSet has no Bar yet.
        /// SetHpBar returns 0 here because _hp was set first.
        /// </summary>
        public void BattleInit(BattleUnitOrder battleUnitPosition,int hp,int hpMax,int mp,int mpMax)
        {
            UnitPosition = battleUnitPosition;
            _showHp = true;
            _showMp = true;
            _hp = hp;
            _hpMax = hpMax;
            _mp = mp;
            _mpMax = mpMax;
            _hpBarSet = new BarSet("hp",HpBarPosition,Color.red);
            _mpBarSet = new BarSet("mp", MpBarPosition, Color.blue);
            SetHpBar(_hp);
            SetMpBar(_mp);
        }

        /// <summary>
        /// 地图的Mmo初始化
        /// </summary>
        public void SetupMapMmoItem(string name, string title = "")
        {
            // If the title label is not built yet, the name is kept as its default. Otherwise it
            // is written straight to the Text.
            if (_titleTextSet.Text == null)
            {
                _titleTextSet.DefaultValue = name;
            }
            else
            {
                _titleTextSet.Text.text = name;
            }
        }

        /// <summary>
        /// Same routing as SetupMapMmoItem: the name goes to the title slot's default or to its
        /// live Text.
        /// </summary>
        public void SetupBattleMmoItem(string name, string title = "")
        {
            if (_titleTextSet.Text == null)
            {
                _titleTextSet.DefaultValue = name;
            }
            else
            {
                _titleTextSet.Text.text = name;
            }
        }

        /// <summary>
        /// Returns the change from the previous HP. For example, going from 80 to 50 with max 100
        /// returns -30 and sets the fill to 0.5. It needs the bar set from BattleInit.
        /// </summary>
        public int SetHpBar(int hp)
        {
            var differ = hp - _hp;
            _hp = hp;
            var percent = (float)hp / (float)_hpMax;
            if (_hpBarSet.Bar == null)
            {
                _hpBarSet.DefaulValue = percent;
                return differ;
            }
            _hpBarSet.Bar.SetValue(percent);
            return differ;
        }

        public void SetMpBar(int mp)
        {
            // Units with no MP pool return here, and _mp and the bar stay as they were.
            if (_mpMax <= 0)
            {
                return;
            }
            _mp = mp;
            var percent = (float)mp / (float)_mpMax;
            if (_mpBarSet.Bar == null)
            {
                _mpBarSet.DefaulValue = percent;
                return;
            }
            _mpBarSet.Bar.SetValue(percent);
        }

        /// <summary>
        /// The zero-length DOFade snaps the alpha to full, and the second tween fades it out over
        /// the given seconds. Before Text exists, only the content is stored and no fade runs.
        /// </summary>
        public void SetHeadMessagePop(string content,float second = 2.0f)
        {
            if (_headTextSet.Text == null)
            {
                _headTextSet.DefaultValue = content;
                return;
            }
            _headTextSet.Text.text = content;
            _headTextSet.Text.DOFade(1.0f, 0.0f);
            _headTextSet.Text.DOFade(0.0f, second);
        }

        /// <summary>
        /// Does nothing while _nameCanvas is null. Otherwise it caches the scaler and the rect
        /// whose scale UpdateTextSet and UpdateBarSet divide by.
        /// </summary>
        private void CreateCanvas()
        {
            if (_nameCanvas == null)
            {
                return;
            }
            _canvasScaler = _nameCanvas.GetComponent<CanvasScaler>();
            _canvasRect = _nameCanvas.GetComponent<RectTransform>();
        }

        /// <summary>
        /// Runs after the Update calls, so the labels use the unit's final position for this frame.
        /// </summary>
        public void LateUpdate()
        {
            UpdateTextSet(_nameTextSet);
            UpdateTextSet(_titleTextSet);
            UpdateTextSet(_headTextSet);
            if (_showHp)
            {
                UpdateBarSet(_hpBarSet);
            }
            if (_showMp)
            {
                UpdateBarSet(_mpBarSet);
            }
        }

        /// <summary>
        /// Projects the slot into screen pixels, then divides by the canvas scale to get canvas
        /// units. For example, x 640 with scale 0.5 becomes 1280. Sets that are not Active are
        /// skipped.
        /// </summary>
        private void UpdateTextSet(TextSet textSet)
        {
            if (textSet.Active)
            {
                var targetPosition = Camera.main.WorldToScreenPoint(textSet.Slot.transform.position);
                targetPosition.x /= _canvasRect.localScale.x;
                targetPosition.y /= _canvasRect.localScale.y;
                targetPosition.z /= _canvasRect.localScale.z;

                // Rounds each axis to two decimals. For example, 1280.456 becomes 1280.46.
                targetPosition.x = Mathf.Round(targetPosition.x * 100) / 100f;
                targetPosition.y = Mathf.Round(targetPosition.y * 100) / 100f;
                targetPosition.z = Mathf.Round(targetPosition.z * 100) / 100f;

                // anchoredPosition takes only x and y, so depth is set on the world position in
                // the next step.
                textSet.RectTransform.anchoredPosition = targetPosition;

                var targetPositionT = textSet.RectTransform.position;
                targetPositionT.z = 100;
                textSet.RectTransform.position = targetPositionT;
            }
        }

        /// <summary>
        /// Same projection and rounding as UpdateTextSet, but without pinning the depth.
        /// </summary>
        private void UpdateBarSet(BarSet barSet)
        {
            if (barSet.Active)
            {
                var targetPosition = Camera.main.WorldToScreenPoint(barSet.Slot.transform.position);
                targetPosition.x /= _canvasRect.localScale.x;
                targetPosition.y /= _canvasRect.localScale.y;
                targetPosition.z /= _canvasRect.localScale.z;

                targetPosition.x = Mathf.Round(targetPosition.x * 100) / 100f;
                targetPosition.y = Mathf.Round(targetPosition.y * 100) / 100f;
                targetPosition.z = Mathf.Round(targetPosition.z * 100) / 100f;

                barSet.RectTransform.anchoredPosition = targetPosition;
            }
        }
    }
}
