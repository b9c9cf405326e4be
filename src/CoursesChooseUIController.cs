/*
 * Builds the course-choice screen. InitCourses creates one card in CoursesScrollRect for each
 * course that can be chosen, picks the card the scroll starts on, and turns a card's valid click
 * into a click sound plus SignalOnSelectCourse. Courses must be assigned before InitCourses runs.
 * InitChallengeContainer can also show a banner naming a challenged friend. Start hooks the money
 * bar, and a click on it calls EnableCourses(false), which disables the back, shop and ball
 * buttons and every card; nothing in this class turns them back on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static ObvoVan.Gem;

public class CoursesChooseUIController : UIControllerBase
{
    public delegate void SignalOnSelectCourseHandler(Course course);
    public event SignalOnSelectCourseHandler SignalOnSelectCourse;
    public MoneyBarDisplayer MoneyBarDisplayer;
    public BtnBall BtnBall;
    
    public Button BtnBackHome;
    public List<Course> Courses { private get; set; }

    public ScrollRectSnap CoursesScrollRect;
    public GameObject CourseDisplayer;

    public GameObject ChallengeContainer;
    public Text TxtChallengeTitle;
    public Image ImgChallengeDropShadow;

    /// <summary>
    /// Cards built by the last InitCourses call. Null until then, or when InitCourses returned
    /// early, and EnableCourses checks for that.
    /// </summary>
    private List<CourseDisplayer> m_courseDisplayers;

    /// <summary>
    /// The banner stays hidden until InitChallengeContainer finds the challenged user, so a failed
    /// lookup leaves it hidden.
    /// </summary>
    public void Awake()
    {
        // intialized at false
        ChallengeContainer.SetActive(false);
    }

    public override void Start()
    {
        base.Start();
        
        if(MoneyBarDisplayer != null)
        {
            MoneyBarDisplayer.SignalOnClick += _onClickMoneyBar;
        }
        // money bar
        MoneyBarDisplayer.Init(0);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        // Subscribers are dropped, and the money bar handler is removed before the reference is
        // nulled, because the unsubscribe needs the live reference.
        SignalOnSelectCourse = null;
        if(MoneyBarDisplayer != null)
        {
            MoneyBarDisplayer.SignalOnClick -= _onClickMoneyBar;
        }
        
        MoneyBarDisplayer = null;
        
        BtnBall = null;
        BtnBackHome = null;

        CoursesScrollRect = null;
        CourseDisplayer = null;
        Courses = null;

        ChallengeContainer = null;
        TxtChallengeTitle = null;
        ImgChallengeDropShadow = null;

        m_courseDisplayers = null;
    }

    /// <summary>
    /// The first pass counts only courses with CanBeChosen. With a null list, an empty list or none
    /// choosable, it logs a warning and builds nothing. The list is then sorted in place by
    /// Course's own ordering, so the caller's Courses list is reordered too.
    /// </summary>
    public void InitCourses(bool isChallengeFriend)
    {
        int courseCount = Courses != null ? Courses.Count : 0;
        
        if (courseCount > 0)
        {
            courseCount = 0;
            foreach (Course course in Courses)
            {
                if (course.CanBeChosen)
                {
                    courseCount++;
                }
            }
        }

        if (courseCount == 0)
        {
            Debug.LogWarning("[CoursesChooseUIController] Can't display course as we don't have any");
            return;
        }

        // sort courses
        Courses.Sort();

        GameObject courseObj = null;
        CourseDisplayer courseDisplayer = null;
        m_courseDisplayers = new List<CourseDisplayer>();
        List<Transform> coursesTransform = new List<Transform>();
        int index = 0;

        int playerLevel = Main.instance.Player.CurrLevel;
        int indexFirstLockedLevel = 0;
        Course firstLockedCourse = null;
        int indexLosten = 0;
        
        // index counts only cards actually created, so it matches each card's position in
        // coursesTransform. Courses that cannot be chosen get no card, and neither do training
        // courses during a friend challenge.
        foreach (Course course in Courses)
        {
            if (!course.CanBeChosen || (course.IsTraining && isChallengeFriend))
            {
                continue;
            }
            
            courseObj = (GameObject)Instantiate(CourseDisplayer, Vector3.zero, Quaternion.identity);
            courseObj.transform.SetParent(CoursesScrollRect.Content, false);
            courseObj.transform.localScale = Vector3.one;

            courseDisplayer = courseObj.GetComponent<CourseDisplayer>();
            courseDisplayer.ShouldUseLocked = true;
            courseDisplayer.Course = course;
            
            // firstLockedCourse ends as the first non-training card shown, and only outside a
            // friend challenge. indexLosten keeps that card's index.
            if (!isChallengeFriend && firstLockedCourse == null && !course.IsTraining)
            {
                firstLockedCourse = course;
                indexLosten = index;
            }

            // Each later card that passes overwrites the index, so it ends on the last card that
            // passes CanAffordCourse with 4 and whose LevelRequired is at most the player's level.
            if (Main.instance.Player.CanAffordCourse(course, 4) && course.LevelRequired <= playerLevel)
            {
                indexFirstLockedLevel = index;
            }

            courseDisplayer.SignalOnValidClick += _onClickCourse;
            
            m_courseDisplayers.Add(courseDisplayer);

            index++;
            coursesTransform.Add(courseObj.transform);
        }

        // Fallback start card. With cards [Training, A, B] and neither A nor B passing the check
        // above, the index is still 0, so if CanAffordCourse(A, 1) holds, the scroll starts on A
        // at index 1. A value of 0 is also left when only card 0 passed.
        if (firstLockedCourse != null && indexFirstLockedLevel == 0 && Main.instance.Player.CanAffordCourse(firstLockedCourse, 1))
        {
            indexFirstLockedLevel = indexLosten;
        }

        CoursesScrollRect.Init(coursesTransform,indexFirstLockedLevel, null);
    }

    public void EnableCourses(bool enable)
    {
        // back home
        if(BtnBackHome != null)
        {
            BtnBackHome.interactable = enable;
        }
        
        // money bar
        if(MoneyBarDisplayer != null && MoneyBarDisplayer.BtnGoToShop != null)
        {
            MoneyBarDisplayer.BtnGoToShop.interactable = enable;
        }

        if (BtnBall != null && BtnBall.BtnClick != null)
        {
            BtnBall.BtnClick.interactable = enable;
        }

        // Skipped if InitCourses has not built m_courseDisplayers yet or returned early.
        if (m_courseDisplayers != null)
        {
            foreach (CourseDisplayer courseDisplayer in m_courseDisplayers)
            {
                courseDisplayer.EnableButton(enable);
            }
        }
    }

    /// <summary>
    /// Looks up the friend by key. If the lookup fails it logs and returns, leaving the banner
    /// hidden. Otherwise the tag in the localised title is replaced with the friend's display
    /// nickname.
    /// </summary>
    public void InitChallengeContainer(string friendKeyChallenged)
    {
        UserDTO userDTO = Main.instance.UserDB.GetUser(friendKeyChallenged);
        if (userDTO == null)
        {
            Debug.LogWarning("[CourseChooseUIController.InitChallengeContainer] can't find the user dto with his key:" + friendKeyChallenged);
            return;
        }

        string title = Localise.Get(LocaliseConstants.COURSECHOOSE_CHALLENGE_FRIEND_TITLE);
        title = title.Replace(LocaliseConstants.COURSECHOOSE_CHALLENGE_FRIEND_TITLE_TAG, PlayerNicknameUtil.GetNicknameForDisplay(userDTO));

        TxtChallengeTitle.text = title;

        // The challenge drop shadow replaces the scroll rect's own shadow only when both are
        // assigned.
        if (ImgChallengeDropShadow != null && CoursesScrollRect != null)
        {
            CoursesScrollRect.ImgDropShadow = ImgChallengeDropShadow;
        }

        ChallengeContainer.SetActive(true);
    }

    private void _onClickMoneyBar()
    {
        EnableCourses(false);
    }

    private void _onClickCourse(Course course)
    {
        SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);
        
        // The null check keeps a card click with no subscriber from throwing.
        if(SignalOnSelectCourse != null)
        {
            SignalOnSelectCourse(course);
        }
    }
}
