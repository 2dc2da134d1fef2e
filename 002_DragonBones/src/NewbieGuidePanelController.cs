/*
 * Runs the first-start guide as a list of steps shown in order. ShowStep sets the masks and dialog
 * and, for steps with a hand, asks the views by message where the target is; their reply places
 * the hand. Tapping the hand button, or tapping the mask on a step without a hand, broadcasts the
 * finished step and shows the next one. After the last step a PlayerPrefs flag is saved, so later
 * starts close the panel at once.
 */
using System.Collections.Generic;
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The newbie guide of a first start: steps 1..8 of stepInfoList, each with its dialog, mask and
/// hand. The views under the hand tell where it goes (Farm_Newbie_Guide_Show_Hand) and carry the
/// step out on Farm_Goto_Next_Guide_Step.
/// </summary>
public class NewbieGuidePanelController : MonoBehaviour
{
    /// <summary>
    /// The position in this list sets the order of the steps, while stepIndex is the number that
    /// views and audio match on.
    /// </summary>
    public List<NewbieGuideStepInfo> stepInfoList;

    Transform mask;
    Button buttonMask;
    Transform dialog;
    TextMeshProUGUI textDialog;
    Transform handMask;
    Transform hand;
    Button handButton;

    QMsgReceiver msgReceiver;
    NewbieGuideStepInfo stepInfo;

    private void Awake()
    {
        msgReceiver = new QMsgReceiver();

        this.mask = transform.GetChildByName("Mask");
        this.buttonMask = transform.GetChildByName("ButtonMask").GetComponent<Button>();
        this.dialog = transform.GetChildByName("Dialog");
        this.textDialog = transform.GetChildByName("TextDialog").GetComponent<TextMeshProUGUI>();
        this.handMask = transform.GetChildByName("HandMask");
        this.hand = transform.GetChildByName("Hand");
        this.handButton = transform.GetChildByName("HandButton").GetComponent<Button>();
    }

    void OnEnable()
    {
        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.Farm_Newbie_Guide_Show_Hand, OnNewbieGuideShowHand);
    }

    void Start()
    {
        this.buttonMask.onClick.AddListener(OnButtonMaskClick);
        this.handButton.onClick.AddListener(OnHandButtonClick);

        // PlayerPrefs.GetInt returns 0 when the key is missing, so the guide is skipped only once
        // it has been completed.
        if (PlayerPrefs.GetInt("newbieGuideFlag") == 1)
        {
            Close();
            return;
        }
        // isInNewbieGuide stays true until the last step ends.
        UIDataManager.Instance.isInNewbieGuide = true;
        ShowStep(0);
    }

    void ShowStep(int index)
    {
        stepInfo = stepInfoList[index];
        this.mask.gameObject.SetActive(stepInfo.showMask);
        this.buttonMask.gameObject.SetActive(stepInfo.showButtonMask);
        this.dialog.gameObject.SetActive(stepInfo.showDialog);
        this.textDialog.text = stepInfo.dialogContent;
        // The hand parts stay hidden until OnNewbieGuideShowHand answers with a position.
        this.handMask.gameObject.SetActive(false);
        this.hand.gameObject.SetActive(false);
        this.handButton.gameObject.SetActive(false);

        PlayStepAudio(stepInfo.stepIndex);

        if (stepInfo.showHand)
        {
            // A view that knows this step answers with Farm_Newbie_Guide_Show_Hand; the hand
            // appears only once a view does.
            QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Newbie_Guide_Get_Hand_Position, stepInfo.stepIndex);
        }
    }

    void OnNewbieGuideShowHand(params object[] paramList)
    {
        Vector2 screenPos = (Vector2)paramList[0];
        int step = (int)paramList[1];
        // Replies for any other step are stale and are ignored.
        if (step != stepInfo.stepIndex)
            return;

        Vector3 worldPos;
        // Converts the view's screen point into a world point on this panel's plane, using the UI
        // camera.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(transform as RectTransform, screenPos, MainUIManager.Instance.UICamera, out worldPos);

        this.handMask.position = worldPos;
        this.handMask.localScale = stepInfo.handMaskScale;
        this.handMask.gameObject.SetActive(stepInfo.showHandMask);

        this.handButton.transform.position = worldPos;
        (this.handButton.transform as RectTransform).sizeDelta = stepInfo.handButtonSize;
        this.handButton.gameObject.SetActive(stepInfo.showHandButton);

        this.hand.position = worldPos;
        // handPosition is an offset in local space, added after the hand has been moved onto the
        // target.
        this.hand.localPosition = this.hand.localPosition + (Vector3)stepInfo.handPosition;
        this.hand.gameObject.SetActive(true);
    }

    void PlayStepAudio(int step)
    {
        // Steps 4 and 6, and any number outside 1..8, play no sound.
        switch (step)
        {
            case 1: SoundEffectManager.Instance.PlayNewbieGuide0Audio(); break;
            case 2: SoundEffectManager.Instance.PlayNewbieGuide1Audio(); break;
            case 3: SoundEffectManager.Instance.PlayNewbieGuide2Audio(); break;
            case 5: SoundEffectManager.Instance.PlayNewbieGuide4Audio(); break;
            case 7: SoundEffectManager.Instance.PlayNewbieGuide6Audio(); break;
            case 8: SoundEffectManager.Instance.PlayNewbieGuide7Audio(); break;
        }
    }

    void OnButtonMaskClick()
    {
        // Only a step without a hand moves on by a tap anywhere.
        if (!stepInfo.showHand)
        {
            GotoNextStep();
        }
    }

    void OnHandButtonClick()
    {
        GotoNextStep();
    }

    void GotoNextStep()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        // The step's position in the list, not its stepIndex, decides which step comes next.
        int index = stepInfoList.IndexOf(stepInfo);
        // Sent before the next step shows, so listeners act on the finished step; e.g.
        // PlantCropsPanel plants the first crop after step 3.
        QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Goto_Next_Guide_Step, stepInfo.stepIndex);
        if (index + 1 < stepInfoList.Count)
        {
            ShowStep(index + 1);
            return;
        }

        UIDataManager.Instance.isInNewbieGuide = false;
        // Saved right away, so the guide does not return after a restart.
        PlayerPrefs.SetInt("newbieGuideFlag", 1);
        PlayerPrefs.Save();
        Close();
    }

    void OnDisable()
    {
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.Farm_Newbie_Guide_Show_Hand, OnNewbieGuideShowHand);
    }

    void OnDestroy()
    {
        this.buttonMask.onClick.RemoveListener(OnButtonMaskClick);
        this.handButton.onClick.RemoveListener(OnHandButtonClick);
    }

    void Close()
    {
        XAssetPoolManager.Instance.ReturnObject(gameObject);
    }
}
