/*
 * Shows paged dialogue on a GUI panel: startDialogue groups the given lines into pages of six,
 * fades the panel in and types each page letter by letter with a sound per letter. A button press,
 * an upward stick or a touch in the middle half of the screen either completes the page being
 * typed or moves to the next. While more pages remain, a blinking arrow shows; on the last page an
 * OK button shows. Finishing through proceed(true) or cutting short through proceed(false) fades
 * the panel out, notifies the player and any finished target, restores the item bar and may save
 * position.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class dialogueManager : MonoBehaviour
{
    public GUIText dialogueText;
    public GUITexture downArrow;
    public GUITexture okButton;
    public AudioClip dialogueSound;
    public GameObject itemBar;
    /// <summary>
    /// Pages built by startDialogue; step is one-based, so dialogueArray[step - 1] is the page on
    /// screen.
    /// </summary>
    private UnityScript.Lang.Array dialogueArray;
    private int step;
    private bool isTyping;
    private bool fadeIn;
    private bool fadeOut;
    private bool isTalking;
    private GameObject finishedTarget;
    private float arrowCounter;
    /// <summary>
    /// Latches so a held touch or stick advances only once; cleared when all touches end or the
    /// axes drop to zero or below.
    /// </summary>
    private bool mobilePressed;
    private bool controllerDown;
    /// <summary>
    /// Set only after the first page has started and cleared when the dialogue ends, so input
    /// before or after is ignored.
    /// </summary>
    private bool canControl;
    /// <summary>
    /// Selects which save slot's PlayerPrefs keys savePosition reads and writes.
    /// </summary>
    private int saveNum;
    private GameObject tutBox;

    public virtual void Start()
    {
        saveNum = PlayerPrefs.GetInt("saveNum");
        downArrow.enabled = false;
        okButton.enabled = false;
        // Panel and text start fully transparent so the first fade-in begins from zero.
        Color color1 = GetComponent<GUITexture>().color;
        color1.a = 0f;
        GetComponent<GUITexture>().color = color1;
        Color color2 = dialogueText.color;
        color2.a = 0f;
        dialogueText.color = color2;
        tutBox = GameObject.Find("tutorialBox");
    }

    public virtual void Update()
    {
        if (canControl)
        {
            // While typing, a press stops the typing coroutine and writes the whole page at once;
            // otherwise it advances.
            if (Input.GetButtonDown("key1down") || Input.GetButtonDown("p1jump") || Input.GetKeyDown(KeyCode.Joystick1Button6))
            {
                if (isTalking)
                {
                    downArrow.enabled = false;
                    okButton.enabled = false;
                    if (!isTyping)
                    {
                        proceed(true);
                    }
                    else
                    {
                        StopAllCoroutines();
                        isTyping = false;
                        // step - 1 because proceed has already incremented step for this page.
                        dialogueText.text = dialogueArray[step - 1].ToString();
                    }
                }
            }
            // Fires above 0.75 but re-arms only at zero or below, so a stick resting between 0 and
            // 0.75 neither fires nor re-arms.
            if (Input.GetAxis("p1vertical") > 0.75f || Input.GetAxis("win-dpad-vert") > 0.75f || Input.GetAxis("lin-dpad-vert") > 0.75f)
            {
                if (isTalking && !controllerDown)
                {
                    controllerDown = true;
                    downArrow.enabled = false;
                    okButton.enabled = false;
                    if (!isTyping)
                    {
                        proceed(true);
                    }
                    else
                    {
                        StopAllCoroutines();
                        isTyping = false;
                        dialogueText.text = dialogueArray[step - 1].ToString();
                    }
                }
            }
            if (Input.GetAxis("p1vertical") <= 0f && Input.GetAxis("win-dpad-vert") <= 0f && Input.GetAxis("lin-dpad-vert") <= 0f)
                controllerDown = false;
        }
        if (canControl)
        {
            if (Input.touchCount > 0)
            {
                if (!mobilePressed)
                {
                    foreach (Touch touch in Input.touches)
                    {
                        // Integer division bounds the middle half: with width 800, touches with
                        // 200 < x < 600 count.
                        if (touch.position.x > Screen.width / 4)
                        {
                            if (touch.position.x < Screen.width / 4 * 3 && isTalking)
                            {
                                mobilePressed = true;
                                downArrow.enabled = false;
                                okButton.enabled = false;
                                if (!isTyping)
                                {
                                    proceed(true);
                                }
                                else
                                {
                                    StopAllCoroutines();
                                    isTyping = false;
                                    dialogueText.text = dialogueArray[step - 1].ToString();
                                }
                            }
                        }
                    }
                }
            }
            else
                mobilePressed = false;
        }
        // Panel alpha rises by deltaTime, reaching 0.5 in about half a second; text alpha is kept
        // at twice the panel's, so panel 0.25 gives text 0.5 and both finish together.
        if (fadeIn && GetComponent<GUITexture>().color.a <= 0.5f)
        {
            Color color1 = GetComponent<GUITexture>().color;
            color1.a = GetComponent<GUITexture>().color.a + Time.deltaTime;
            GetComponent<GUITexture>().color = color1;
            Color color2 = dialogueText.color;
            color2.a = GetComponent<GUITexture>().color.a * 2f;
            dialogueText.color = color2;
            // Clamps the overshoot of the last frame to exactly 0.5 and 1.
            if (GetComponent<GUITexture>().color.a >= 0.5f)
            {
                Color color3 = GetComponent<GUITexture>().color;
                color3.a = 0.5f;
                GetComponent<GUITexture>().color = color3;
                Color color4 = dialogueText.color;
                color4.a = 1f;
                dialogueText.color = color4;
                fadeIn = false;
            }
        }
        if (fadeOut && GetComponent<GUITexture>().color.a >= 0f)
        {
            Color color1 = GetComponent<GUITexture>().color;
            color1.a = GetComponent<GUITexture>().color.a - Time.deltaTime;
            GetComponent<GUITexture>().color = color1;
            Color color2 = dialogueText.color;
            color2.a = GetComponent<GUITexture>().color.a * 2f;
            dialogueText.color = color2;
            if (GetComponent<GUITexture>().color.a <= 0f)
            {
                Color color3 = GetComponent<GUITexture>().color;
                color3.a = 0f;
                GetComponent<GUITexture>().color = color3;
                Color color4 = dialogueText.color;
                color4.a = 0f;
                dialogueText.color = color4;
                fadeOut = false;
            }
        }
        // The arrow and OK button update only once a page is fully typed, every 0.2 s.
        if (!isTalking || isTyping)
            return;
        arrowCounter += Time.deltaTime;
        if (arrowCounter <= 0.2f)
            return;
        // More pages remain, so the arrow blinks; on the last page the OK button shows steadily
        // instead.
        if (step < dialogueArray.length)
        {
            okButton.enabled = false;
            if (!downArrow.enabled)
                downArrow.enabled = true;
            else
                downArrow.enabled = false;
        }
        else
        {
            downArrow.enabled = false;
            okButton.enabled = true;
        }
        arrowCounter = 0f;
    }

    public virtual void proceed(bool state)
    {
        if (state)
        {
            ++step;
            // Past the last page the dialogue ends normally; with three pages, the fourth call
            // lands here.
            if (step <= dialogueArray.length)
            {
                // The next page replaces the one shown.
                dialogueText.text = string.Empty;
                // Text is cleared first because typeText appends letters to what is shown.
                StartCoroutine_Auto(typeText(dialogueArray[step - 1].ToString()));
            }
            else
            {
                canControl = false;
                dialogueText.text = null;
                dialogueArray = null;
                step = 0;
                isTyping = false;
                isTalking = false;
                fadeOut = true;
                fadeIn = false;
                // Falls back to the object tagged invisible when none is tagged Player.
                GameObject player = GameObject.FindGameObjectWithTag("Player");
                if (player == null)
                    player = GameObject.FindGameObjectWithTag("invisible");
                player.SendMessage("stoppedTalking", SendMessageOptions.DontRequireReceiver);
                if (finishedTarget != null)
                    finishedTarget.SendMessage("stoppedTalking", SendMessageOptions.DontRequireReceiver);
                itemBar.BroadcastMessage("recoverItemBar", SendMessageOptions.DontRequireReceiver);
                savePosition();
            }
        }
        else
        {
            // Cutting short must stop the typing coroutine, or it would keep appending letters
            // after the text is cleared.
            StopAllCoroutines();
            canControl = false;
            dialogueText.text = null;
            dialogueArray = null;
            step = 0;
            isTyping = false;
            isTalking = false;
            fadeOut = true;
            fadeIn = false;
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if (player == null)
                player = GameObject.FindGameObjectWithTag("invisible");
            player.SendMessage("stoppedTalking", SendMessageOptions.DontRequireReceiver);
            if (finishedTarget != null)
                finishedTarget.SendMessage("cutShort", SendMessageOptions.DontRequireReceiver);
            itemBar.BroadcastMessage("recoverItemBar", SendMessageOptions.DontRequireReceiver);
            savePosition();
        }
    }

    public virtual void savePosition()
    {
        // Runs only when the slot's gameMode is 1; for saveNum 2 it copies playerX2, playerY2 and
        // playerBlock2 into saveX2, saveY2 and saveBlock2.
        if (PlayerPrefs.GetInt("gameMode" + saveNum) != 1)
            return;
        PlayerPrefs.SetFloat("saveX" + saveNum, PlayerPrefs.GetFloat("playerX" + saveNum));
        PlayerPrefs.SetFloat("saveY" + saveNum, PlayerPrefs.GetFloat("playerY" + saveNum));
        PlayerPrefs.SetInt("saveBlock" + saveNum, PlayerPrefs.GetInt("playerBlock" + saveNum));
        GameObject gui = GameObject.Find("GUI");
        gui.BroadcastMessage("savedGameFade", SendMessageOptions.DontRequireReceiver);
        GameObject generators = GameObject.Find("Generators");
        // The true argument is passed on to each saveTerrainData receiver.
        generators.BroadcastMessage("saveTerrainData", true, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// A coroutine, so it must be started with StartCoroutine for the wait and the first page to
    /// happen.
    /// </summary>
    public virtual IEnumerator startDialogue(string[] textBlock)
    {
        if (tutBox != null)
            tutBox.SendMessage("forceOff", SendMessageOptions.DontRequireReceiver);
        itemBar.BroadcastMessage("dropItemBar", SendMessageOptions.DontRequireReceiver);
        fadeIn = true;
        fadeOut = false;
        isTalking = true;
        isTyping = true;
        string str = null;
        int linesInPage = 0;
        dialogueArray = new UnityScript.Lang.Array();
        int index = 0;
        // Lines are joined with newlines, and each sixth line closes a page: 14 lines give pages
        // of 6, 6 and 2.
        for (int length = textBlock.Length; index < length; ++index)
        {
            ++linesInPage;
            if (str != null)
                str = str + "\n" + textBlock[index].ToString();
            else
                str = textBlock[index].ToString();
            if (linesInPage == 6)
            {
                linesInPage = 0;
                dialogueArray.Add(str);
                str = null;
            }
        }
        dialogueArray.Add(str);
        // Drops the trailing null left when the line count is a multiple of six; with no lines the
        // array ends empty, and the first proceed ends the dialogue at once.
        if (string.Empty.Equals(dialogueArray[dialogueArray.length - 1]) || dialogueArray[dialogueArray.length - 1] == null)
            dialogueArray.RemoveAt(dialogueArray.length - 1);
        // The panel fades in during this half second before the first page starts typing.
        yield return new WaitForSeconds(0.5f);
        proceed(true);
        canControl = true;
    }

    public virtual IEnumerator typeText(string txt)
    {
        foreach (char letter in txt)
        {
            dialogueText.text += letter;
            // Rewinds the sound if it is still playing so every letter starts it afresh.
            if (GetComponent<AudioSource>().time != 0.0f)
                GetComponent<AudioSource>().Stop();
            GetComponent<AudioSource>().Play();
            isTyping = true;
            // 0.05 s per letter, so a 100-character page takes about five seconds to type.
            yield return new WaitForSeconds(0.05f);
        }
        isTyping = false;
        GetComponent<AudioSource>().Stop();
    }

    public virtual void finishedObject(GameObject other)
    {
        // This object is told stoppedTalking or cutShort when the dialogue ends; it is not cleared
        // afterward.
        finishedTarget = other;
    }
}
