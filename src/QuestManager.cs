/*
 * Runs an endless cycle of hunt quests. The saved quest counter picks the current quest by
 * wrapping through the quests array, and each full round raises the kill target. KilledEnemy,
 * called by DeathManager with the dead object's name, counts matches; on completion it pays the
 * prize and loads the next quest. Kill progress is held only in memory and starts at zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestManager : MonoBehaviour
{
    public Quests[] quests;
    private int activeQuest;
    private int activeProgress;
    private int currentQuest;
    private int currentQuestMultipler;

    public Image questImage;
    public Text questName;
    public Text questProgress;
    public Text questGold;
    public Text questNameFrame;
    public Text questCounterFrame;

    private int prizeGold;
    private int prizeGoldMultipler = 50;

    private AudioSource sounder;
    public AudioClip questSound;

    private PlayerManager playerManager;

    private int questCount;
    private int countPerQuest = 2;

    public Animator animQuest;

    private MapIconCreator mapIconCreator;

    public Text notifText;
    public GameObject notif;

    private void Start() {
        playerManager = GetComponent<PlayerManager>();
        mapIconCreator = GetComponent<MapIconCreator>();
        sounder = GetComponent<AudioSource>();
        activeQuest = PlayerPrefs.GetInt( "Quest" );

        SetQuestNumbers();
        SetQuestDetails();
    }
    private void SetQuestNumbers() {
        // With 3 quests and activeQuest 4, the quest index is 1 and the multiplier is 2, so 4
        // kills are needed. quests must not be empty.
        currentQuest = activeQuest % quests.Length;
        currentQuestMultipler = ( activeQuest / quests.Length ) + 1;
    }
    public void KilledEnemy( string s ) {
        if( quests[currentQuest].progressName == s ) {
            animQuest.Play( "Scale",0,0);
            activeProgress++;
            if(activeProgress == countPerQuest*currentQuestMultipler) {
                // The prize is shown and paid before SetQuestDetails rolls the next quest's
                // prizeGold.
                notifText.text = prizeGold.ToString();
                notif.SetActive( true );
                activeQuest++;
                PlayerPrefs.SetInt( "Quest", activeQuest );
                playerManager.AddGold( prizeGold );
                SetQuestNumbers();
                activeProgress = 0;
                SetQuestDetails();
            } else {
                questProgress.text = "( "+ activeProgress + " / "+questCount+" )";
                questCounterFrame.text = "(" + activeProgress + "/" + questCount + ")";
            }
            sounder.PlayOneShot( questSound );
        }
    }
    private void SetQuestDetails() {
        Quests quest = quests[currentQuest];
        mapIconCreator.CreateIconsAtPos(quest.positions,quest.iconNumber);

        questName.text = quest.progressName;
        questNameFrame.text = "HUNT "+quest.progressName;
        // The base is (activeQuest + 1) × 50, scaled by a random 0.7–1.3 and truncated, so
        // activeQuest 4 gives 175 to 325.
        prizeGold = RandomizeNumber((activeQuest + 1) * prizeGoldMultipler);
        questCount = countPerQuest * currentQuestMultipler;
        questImage.sprite = quest.image;
        questProgress.text = "( " + activeProgress + " / " + questCount + " )";
        questCounterFrame.text = "(" + activeProgress + "/" + questCount + ")";
        questGold.text = prizeGold.ToString();
    }

    private int RandomizeNumber(int value ) {
        float f = value;
        f *= Random.Range( 0.7f, 1.3f );
        return (int)f;
    }

    [System.Serializable]
    public class Quests
    {
        /// <summary>
        /// Matched exactly against the name of each killed object.
        /// </summary>
        public string progressName;
        public Sprite image;
        /// <summary>
        /// positions and iconNumber are handed to MapIconCreator when the quest becomes current.
        /// </summary>
        public Vector3[] positions;
        public int iconNumber;
    }
}
