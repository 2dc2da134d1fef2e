/*
 * Runs one farm plot on the map. Each frame it works out the plot's crop stage from its shared
 * FarmLandInfo record and the current time, swaps the pooled crop sprite when the stage changes,
 * and updates the countdown, progress bar, sleep armature and unlock bubble. Awake caches child
 * objects by name, Start binds the record by farmlandIndex and registers message handlers on a
 * private receiver, and OnDestroy unregisters them. Clicks are routed by lock state and crop stage
 * to popups, or to an immediate reward during the newbie guide. Clicks also broadcast messages so
 * the other plots update their glow and hand hints.
 */
using System;
using DragonBones;
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class FarmLandController : MonoBehaviour, IPointerClickHandler, IPointerDownHandler
{
    /// <summary>
    /// Index into FarmLandManager.Instance.farmLandInfoList, and the value that indexed messages
    /// are compared against. It must be set before Start runs. Plot 0 is the only plot that answers
    /// guide-step messages, and the ranges 0–8, 9–11, 12–14 and 15–17 choose the click response
    /// when the plot is locked.
    /// </summary>
    public int farmlandIndex;

    private Transform glowSprite;
    private Transform lockedSprite;
    private Transform cropSpriteContainer;
    private Transform hand;

    private Image imageCanGather;
    private Transform progress;
    private Image imageProgressMask;
    private Image imageBurbble;
    private TextMeshProUGUI textRemainTime;

    private QMsgReceiver msgReceiver;

    /// <summary>
    /// Shared record. RefreshCropState writes cropState into it every frame, and neighbouring plots
    /// read that value in their own RefreshArmatureSleep.
    /// </summary>
    private FarmLandInfo farmLandInfo;
    /// <summary>
    /// Starts as None, so a plot that is empty on its first frame sees no change and skips
    /// RefreshCropSprite until its state moves.
    /// </summary>
    private CropState lastCropState;
    /// <summary>
    /// While true, RefreshArmatureSleep keeps the sleep armature hidden so it does not overlap the
    /// hand hint.
    /// </summary>
    private bool isHandShow;

    private UnityArmatureComponent armatureSmoke;
    private UnityArmatureComponent armatureSleep;
    private UnityArmatureComponent armatureWater;
    
    
    private void Awake()
    {
        lastCropState = CropState.None;
        
        glowSprite = transform.GetChildByName("FarmLandGlowSprite");
        lockedSprite = transform.GetChildByName("FarmLandLockedSprite");
        cropSpriteContainer = transform.GetChildByName("CropSpriteContainer");
        hand = transform.GetChildByName("Hand");
        
        imageCanGather = transform.GetChildByName("ImageCanGather").GetComponent<Image>();
        imageBurbble = transform.GetChildByName("ImageBurbble").GetComponent<Image>();
        progress = transform.GetChildByName("Progress");
        imageProgressMask = transform.GetChildByName("ProgressBarMask").GetComponent<Image>();
        textRemainTime = transform.GetChildByName("TextRemainTime").GetComponent<TextMeshProUGUI>();

        armatureSmoke = transform.GetChildByName("ArmatureSmoke").GetComponent<UnityArmatureComponent>();
        armatureSleep = transform.GetChildByName("ArmatureSleep").GetComponent<UnityArmatureComponent>();
        armatureWater = transform.GetChildByName("ArmatureWater").GetComponent<UnityArmatureComponent>();
        
        msgReceiver = new QMsgReceiver();
    }

    private void Start()
    {
        // Assigned here, not in Awake, because farmlandIndex may be set after instantiation. Unity
        // runs Start before the first Update, which depends on this record.
        farmLandInfo = FarmLandManager.Instance.farmLandInfoList[farmlandIndex];

        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.Farm_FarmLand_Selected, OnFarmLandSelected);
        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.Farm_Goto_Next_Guide_Step, OnGotoNextGuideStep);
        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.Farm_Newbie_Guide_Get_Hand_Position, OnNewbieGuideGetHandPosition);
        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.Farm_Reset_FarmLand_Sleep_Armature, OnResetFarmLandSleepArmature);
        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.Farm_Reset_FarmLand_Crops_Animation, OnResetFarmLandCropsAnimation);
        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.Farm_FarmLand_Show_Hand, OnFarmLandShowHand);
        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.Farm_FarmLand_Hide_Hand, OnFarmLandHideHand);
        
        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.Farm_FarmLand_Show_Water_Animation, OnFarmLandShowWaterAnimation);
        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.Farm_FarmLand_Hide_Water_Animation, OnFarmLandHideWaterAnimation);
    }

    /// <summary>
    /// The armature only shows on the plot whose index matches, but the hide is scheduled outside
    /// that check. Every plot that receives the message therefore runs HideWaterAnimation about 2
    /// seconds later, and each one clears hasFarmLandWatering.
    /// </summary>
    private void OnFarmLandShowWaterAnimation(params object[] paramList)
    {
        int farmLandIndex = (int)paramList[0];
        if (farmLandIndex == farmlandIndex)
        {
            armatureWater.gameObject.SetActive(true);
            if (armatureWater.animation != null)
            {
                // In DragonBones, a playTimes of 1 plays the clip once.
                armatureWater.animation.Play("water",1);
            }
        }
        // Invoke looks the method up by its string name, so renaming HideWaterAnimation silently
        // stops the hide.
        Invoke("HideWaterAnimation", 2);
    }

    void HideWaterAnimation()
    {
        armatureWater.gameObject.SetActive(false);
        FarmLandManager.Instance.hasFarmLandWatering = false;
    }

    private void OnFarmLandHideWaterAnimation(params object[] paramList)
    {
        armatureWater.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only the plot whose index matches shows its hand, and the flag is set so the sleep armature
    /// stays hidden.
    /// </summary>
    private void OnFarmLandShowHand(params object[] paramList)
    {
        int farmLandIndex = (int)paramList[0];
        if (farmLandIndex == farmlandIndex)
        {
            isHandShow = true;
            hand.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Not filtered by index, so one message hides the hand on every plot.
    /// </summary>
    private void OnFarmLandHideHand(params object[] paramList)
    {
        isHandShow = false;
        hand.gameObject.SetActive(false);
    }

    
    /// <summary>
    /// Rewinds the first crop sprite's legacy Animation clip to time 0 and replays it. A plot with
    /// no crop sprite does nothing.
    /// </summary>
    private void OnResetFarmLandCropsAnimation(params object[] paramList)
    {
        if (cropSpriteContainer.childCount > 0)
        {
            Animation cropSpriteAnimation = cropSpriteContainer.GetChild(0).GetComponent<Animation>();
            cropSpriteAnimation["CropSprite"].time = 0;
            cropSpriteAnimation.Play("CropSprite");
        }
        
    }

    private void OnResetFarmLandSleepArmature(params object[] paramList)
    {
        if (armatureSleep.animation != null)
        {
            // A playTimes of 0 loops the sleep clip indefinitely in DragonBones.
            armatureSleep.animation.Play("sleep",0);
        }
    }

    /// <summary>
    /// Only plot 0 answers, and only for guide steps 2 and 4. It converts its world position to a
    /// screen point through the map camera and sends that point back with the step, so the guide
    /// can place its hand.
    /// </summary>
    private void OnNewbieGuideGetHandPosition(params object[] paramList)
    {
        int guideStep = (int)paramList[0];
        
        if (farmlandIndex != 0)
            return;

        if (guideStep == 2 || guideStep == 4)
        {
            Vector2 position = RectTransformUtility.WorldToScreenPoint(MapManager.Instance.mapCamera, transform.position);
            QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Newbie_Guide_Show_Hand, position, guideStep);

        }
    }

    /// <summary>
    /// Simulates a tap on plot 0 for guide steps 2 and 4. Passing null is accepted because
    /// OnPointerClick never reads eventData.
    /// </summary>
    private void OnGotoNextGuideStep(params object[] paramList)
    {
        int guideStep = (int)paramList[0];
        
        if (farmlandIndex != 0)
            return;

        if (guideStep == 2 || guideStep == 4)
        {
            OnPointerClick(null);
        }
    }

    /// <summary>
    /// The selection is read from FarmLandManager rather than from the message. OnPointerClick
    /// therefore sets selectedFarmLandIndex before it broadcasts.
    /// </summary>
    private void OnFarmLandSelected(params object[] paramList)
    {
        // 判断选中的农田是否是自己
        if (FarmLandManager.Instance.selectedFarmLandIndex == farmlandIndex)
        {
            glowSprite.gameObject.SetActive(true);
        }
        else
        {
            glowSprite.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        // Runs first so the change check below compares this frame's state against last frame's.
        RefreshCropState();

        // 判断农田的作物状态是否发生了变化
        if (farmLandInfo.cropState != lastCropState)
        {
            RefreshCropSprite();
            if (farmLandInfo.cropState == CropState.Fruit)
            {
                // A crop that has just ripened closes any open accelerate panel.
                QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Close_AccelerateCropsPanel);
            }
        }
        lastCropState = farmLandInfo.cropState;

        RefreshArmatureSleep();
        
        // 判断作物正好种好或者多少秒后成熟
        if (farmLandInfo.cropState == CropState.Seed ||
            farmLandInfo.cropState == CropState.Plant)
        {
            CropInfo cropInfo = DataManager.Instance.GetCropInfo(farmLandInfo.cropID);
            // Elapsed time since planting, in the same units as cropPlantTime and matureTime.
            int cropGrowupTime = StaticFunction.Instance.ConvertDateTimeToInt(DateTime.Now) - farmLandInfo.cropPlantTime;
            int remainMatureTime = cropInfo.matureTime - cropGrowupTime;
            textRemainTime.text = StaticFunction.Instance.GetRemainTimeString2(remainMatureTime);
            
            // The bar width is proportional to the remaining time, out of 58 units. For example,
            // with matureTime 600 and 150 remaining, 150*58/600 truncates to 14. A negative
            // remaining time clamps to 0, and a remaining time larger than matureTime clamps to
            // 58.
            int width = remainMatureTime * 58 / cropInfo.matureTime;
            if (width < 0)
            {
                width = 0;
            }
            if (width > 58)
            {
                width = 58;
            }
            imageProgressMask.rectTransform.sizeDelta = new Vector2(width, 6);
        }

        // Among plots 3 to 8, only the first locked one shows the bubble. For example, if plots 3
        // and 4 are unlocked and plot 5 is locked, only plot 5 shows it. Plots 0 to 2 can never
        // match, because firstLockIndex is at least 3. Plots 9 and above never show a bubble.
        if (farmLandInfo.isLocked)
        {
            // 只有前面地块是解锁的才显示气泡
            if (farmLandInfo.farmlandIndex < 9)
            {
                int firstLockIndex = 3;
                for (int i = 3; i < 9; i++)
                {
                    if (FarmLandManager.Instance.farmLandInfoList[i].isLocked)
                    {
                        firstLockIndex = i;
                        break;
                    }
                }

                if (farmLandInfo.farmlandIndex == firstLockIndex)
                {
                    imageBurbble.gameObject.SetActive(true);
                }
                else
                {
                    imageBurbble.gameObject.SetActive(false);
                }
            }
            else
            {
                imageBurbble.gameObject.SetActive(false);
            }
        }
        else
        {
            imageBurbble.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The checks run in priority order: locked beats everything, and cropID 0 means nothing is
    /// planted. The growth thresholds are a third of matureTime and then matureTime itself. With
    /// matureTime 600, an elapsed time below 200 gives Seed, below 600 gives Plant, and otherwise
    /// Fruit. The division is integer, so a matureTime of 10 puts the cutoff at 3.
    /// </summary>
    private void RefreshCropState()
    {
        if (farmLandInfo.isLocked)
        {
            farmLandInfo.cropState = CropState.Locked;
            return;
        }

        if (farmLandInfo.cropID == 0)
        {
            farmLandInfo.cropState = CropState.None;
            return;
        }

        CropInfo cropInfo = DataManager.Instance.GetCropInfo(farmLandInfo.cropID);
        int cropGrowupTime = StaticFunction.Instance.ConvertDateTimeToInt(DateTime.Now) - farmLandInfo.cropPlantTime;
        if (cropGrowupTime < cropInfo.matureTime / 3)
        {
            farmLandInfo.cropState = CropState.Seed;
            return;
        }

        if (cropGrowupTime < cropInfo.matureTime)
        {
            farmLandInfo.cropState = CropState.Plant;
            return;
        }

        farmLandInfo.cropState = CropState.Fruit;
    }

    /// <summary>
    /// The armature is hidden first every frame and re-enabled only if a rule below matches. Plots
    /// form groups of three by index % 3. An empty plot sleeps only when every plot after it in the
    /// group is non-empty, so the sleep shows on the highest-index empty plot of each group. Locked
    /// neighbours count as non-empty. A neighbour's state may come from this frame or the previous
    /// one, depending on which plot's Update runs first.
    /// </summary>
    private void RefreshArmatureSleep()
    {
        armatureSleep.gameObject.SetActive(false);

        if (isHandShow)
        {
            return;
        }
        
        if (farmLandInfo.cropState == CropState.None)
        {
            // 第2、5、8、11地块
            if (farmLandInfo.farmlandIndex % 3 == 2)
            {
                armatureSleep.gameObject.SetActive(true);
            }
            // 第1、4、7、10地块
            else if (farmLandInfo.farmlandIndex % 3 == 1)
            {
                FarmLandInfo neighbourFarmLandInfo = FarmLandManager.Instance.farmLandInfoList[farmLandInfo.farmlandIndex + 1];
                
                if (neighbourFarmLandInfo.cropState != CropState.None)
                {
                    armatureSleep.gameObject.SetActive(true);
                }
            }
            // 第0、3、6、9地块
            else if (farmLandInfo.farmlandIndex % 3 == 0)
            {
                FarmLandInfo neighbourFarmLandInfo = FarmLandManager.Instance.farmLandInfoList[farmLandInfo.farmlandIndex + 1];
                FarmLandInfo neighbourFarmLandInfo2 = FarmLandManager.Instance.farmLandInfoList[farmLandInfo.farmlandIndex + 2];
                
                if (neighbourFarmLandInfo.cropState != CropState.None &&
                    neighbourFarmLandInfo2.cropState != CropState.None)
                {
                    armatureSleep.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Called only when the stage changes. It returns the old sprite to the pool, hides every
    /// indicator, then re-enables the ones that fit the new state. Only child 0 is returned, so the
    /// container is expected to hold at most one sprite. A None state leaves the plot bare.
    /// </summary>
    private void RefreshCropSprite()
    {
        
        if (cropSpriteContainer.childCount > 0)
        {
            Transform cropSprite = cropSpriteContainer.GetChild(0);
            // Reparenting before returning the sprite to the pool detaches it at once, so the
            // container's childCount drops before the new sprite is added.
            cropSprite.SetParent(MapManager.Instance.poolReturnedGameObjectContainer);
            XAssetPoolManager.Instance.ReturnObject(cropSprite.gameObject);
        }
        imageCanGather.gameObject.SetActive(false);
        progress.gameObject.SetActive(false);
        lockedSprite.gameObject.SetActive(false);
        armatureSleep.gameObject.SetActive(false);
        
        if (farmLandInfo.isLocked)
        {
            armatureSleep.gameObject.SetActive(false);
            lockedSprite.gameObject.SetActive(true);
        }
        else if (farmLandInfo.cropState == CropState.Seed)
        {
            // The prefab path is built from cropID plus a stage suffix of _0, _1 or _2. For
            // example, cropID 5 in the Plant stage loads CropSprite5_1.prefab.
            GameObject o = XAssetPoolManager.Instance.GetObject(
                "Prefabs/Map/CropSprite/CropSprite" + farmLandInfo.cropID + "_0.prefab");
            o.transform.SetParent(cropSpriteContainer);
            o.transform.localPosition = Vector3.zero;
            o.transform.localScale = Vector3.one;
            progress.gameObject.SetActive(true);
            armatureSleep.gameObject.SetActive(false);
        }
        else if (farmLandInfo.cropState == CropState.Plant)
        {
            GameObject o = XAssetPoolManager.Instance.GetObject(
                "Prefabs/Map/CropSprite/CropSprite" + farmLandInfo.cropID + "_1.prefab");
            o.transform.SetParent(cropSpriteContainer);
            o.transform.localPosition = Vector3.zero;
            o.transform.localScale = Vector3.one;
            progress.gameObject.SetActive(true);
            armatureSleep.gameObject.SetActive(false);
        }
        else if (farmLandInfo.cropState == CropState.Fruit)
        {
            GameObject o = XAssetPoolManager.Instance.GetObject(
                "Prefabs/Map/CropSprite/CropSprite" + farmLandInfo.cropID + "_2.prefab");
            o.transform.SetParent(cropSpriteContainer);
            o.transform.localPosition = Vector3.zero;
            o.transform.localScale = Vector3.one;
            imageCanGather.gameObject.SetActive(true);
            armatureSleep.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Plays the smoke clip once and hides it after 1 second, through a name-based Invoke like the
    /// water animation.
    /// </summary>
    public void PlaySmokeAnimation()
    {
        armatureSmoke.gameObject.SetActive(true);
        if (armatureSmoke.animation != null)
        {
            armatureSmoke.animation.Play("smoke",1);
        }
        
        Invoke("HideSmokeAnimation",1);
    }
    
    void HideSmokeAnimation()
    {
        armatureSmoke.gameObject.SetActive(false);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        SoundEffectManager.Instance.PlayFarmLandClickAudio();

        // Outside the guide, a tap resets the idle timer used for hand hints and hides the hand on
        // every plot.
        if (!UIDataManager.Instance.isInNewbieGuide)
        {
            FarmLandManager.Instance.lastShowFarmLandHandTime = Time.time;
            QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_FarmLand_Hide_Hand);
        }

        if (farmLandInfo.isLocked)
        {
            // Plots below 9 open the watch-video popup, with the reward type set first so the
            // panel knows it is unlocking land. Plots 9–17 show one of three fixed tips, and
            // locked plots from 18 upward do nothing.
            if (farmlandIndex < 9)
            {
                UIDataManager.Instance.watchVideoGetRewardType = WatchVideoGetRewardType.UnlockFarmLand;
                GameObject o = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/WatchVideo/WatchVideoGetRewardPanel.prefab");
                MainUIManager.Instance.AddPopup(o);
            }
            else if (farmlandIndex < 12)
            {
                AlertManager.Instance.ShowTips("玩家达到6级解锁！");
            }
            else if (farmlandIndex < 15)
            {
                AlertManager.Instance.ShowTips("玩家达到9级解锁！");
            }
            else if (farmlandIndex < 18)
            {
                AlertManager.Instance.ShowTips("玩家达到12级解锁！");
            }
        }
        else
        {
            if (farmLandInfo.cropState == CropState.None)
            {
                // The negated local position is the offset that brings this plot to the parent's
                // origin, and it is handed to GroundController to auto-scroll the ground.
                Vector3 position = Vector3.zero - transform.localPosition;
                GroundController.Instance.StartAutoMove(position);

                if (!UIDataManager.Instance.isPlantCropsPanelOpen)
                {
                    GameObject o = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/PlantCrops/PlantCropsPanel.prefab");
                    MainUIManager.Instance.AddPopup(o);
                }
                // Set before the broadcast so that every plot's OnFarmLandSelected reads the new
                // index.
                FarmLandManager.Instance.selectedFarmLandIndex = farmlandIndex;
                QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_FarmLand_Selected);
                QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Close_AccelerateCropsPanel);
            }
            else if (farmLandInfo.cropState == CropState.Fruit)
            {
                // 新手指引采摘的话，直接加钱
                if (UIDataManager.Instance.isInNewbieGuide)
                {
                    // During the guide, clearing cropID makes the next RefreshCropState also yield
                    // None. Because lastCropState is still Fruit, the next Update sees a change
                    // and removes the crop sprite. The 3000 gold is added both locally and through
                    // the server request.
                    farmLandInfo.cropID = 0;
                    farmLandInfo.cropState = CropState.None;
                    RewardInfo rewardInfo = new RewardInfo();
                    rewardInfo.rewardID = PlayerAttribute.Gold;
                    rewardInfo.rewardNum = 3000;
                
                    UIDataManager.Instance.gatherCropsRewardWithExpFlag = false;
                    MainUIManager.Instance.ShowGatherCropsSuccessPanel(rewardInfo);
                    PlayerInfo.Instance.gold += 3000;
                    HttpManager.Instance.RequestAddProp(PlayerAttribute.Gold, 1, -1, -1, 3000, null);
                }
                else
                {
                    // Stored so the GatherCropsPanel that opens next knows which plot to harvest.
                    FarmLandManager.Instance.gatheredFarmLandIndex = farmlandIndex;
                    GameObject o = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/PlantCrops/GatherCropsPanel.prefab");
                    MainUIManager.Instance.AddPopup(o);
                    QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Close_AccelerateCropsPanel);
                }
            }
            else if (farmLandInfo.cropState == CropState.Seed || farmLandInfo.cropState == CropState.Plant)
            {
                // The panel is opened only if it is not already open. The selected plot is still
                // updated and broadcast either way, so an open panel can switch to this plot.
                if (!UIDataManager.Instance.isAccelerateCropsPanelOpen)
                {
                    GameObject o = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/PlantCrops/AccelerateCropsPanel.prefab");
                    MainUIManager.Instance.AddPopup(o);
                }
                FarmLandManager.Instance.accelerateFarmLandIndex = farmlandIndex;
                QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Accelerate_FarmLand_Selected);
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    
    
    /// <summary>
    /// Must unregister exactly the nine handler pairs that Start registered, so the dispatcher
    /// holds no callbacks into a destroyed plot.
    /// </summary>
    private void OnDestroy()
    {
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.Farm_FarmLand_Selected, OnFarmLandSelected);
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.Farm_Goto_Next_Guide_Step, OnGotoNextGuideStep);
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.Farm_Newbie_Guide_Get_Hand_Position, OnNewbieGuideGetHandPosition);
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.Farm_Reset_FarmLand_Sleep_Armature, OnResetFarmLandSleepArmature);
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.Farm_Reset_FarmLand_Crops_Animation, OnResetFarmLandCropsAnimation);
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.Farm_FarmLand_Show_Hand, OnFarmLandShowHand);
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.Farm_FarmLand_Hide_Hand, OnFarmLandHideHand);
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.Farm_FarmLand_Show_Water_Animation, OnFarmLandShowWaterAnimation);
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.Farm_FarmLand_Hide_Water_Animation, OnFarmLandHideWaterAnimation);
 
    }
}
