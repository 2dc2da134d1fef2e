/*
 * Lets the player pan the farm ground by dragging, and moves it smoothly to a requested target,
 * keeping its position inside fixed bounds. Drag events only record start positions and flags, and
 * Update applies the movement each frame. Update chooses auto-move over dragging while
 * isAutoMoving is set. A pointer press on anything whose name does not start with FarmLand clears
 * the plot selection and closes the planting and accelerate panels.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using QFramework;

public class GroundController : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerClickHandler
{
    //单例
    public static GroundController Instance;

	//方便操作的地面
	public Transform groundContainer;
    /// <summary>
    /// Captured at drag start: each frame, the ground is placed at its start position plus the
    /// mouse's world-space movement since then.
    /// </summary>
    private Vector3 originGroundPosition;
    private Vector3 targetGroundPosition;
    private Vector3 originPosition;
    //自动移动的目标位置
    public Vector3 autoMoveTargetPosition = Vector3.zero;

	//边界点
	private float minX = -6;
	private float maxX = 8;
	private float minY = -2.5f;
	private float maxY = 2.5f;

    //是否正在自动移动
    public bool isAutoMoving = false;
    //是否正在拖拽
    public bool isDraging = false;
    //鼠标是否在范围内
    private bool isPointEnter = false;

	private void Awake()
	{
		Instance = this;
	}

	void Start()
    {
        targetGroundPosition = groundContainer.position;
    }

    private void Update()
    {
        if (isAutoMoving)
        {
            //自动移动
            AutoMove();
        }
        else
        {
            //拖拽更换背景
            OnDraging();
        }

    }

    /// <summary>
    /// Starting a drag cancels any auto-move, which otherwise stays active because AutoMove never
    /// clears isAutoMoving. It also closes the accelerate panel.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        originGroundPosition = groundContainer.position;
        originPosition = MousePositionToWorldPosition();
        isDraging = true;
        isAutoMoving = false;
        //移动地面会关闭加速成熟面板
        QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Close_AccelerateCropsPanel);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDraging = false;
    }

    public void OnDrag(PointerEventData eventData)
    {

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isPointEnter = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isPointEnter = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Takes the first eight characters of the hit object's name, or the whole name when it is
        // not longer. So FarmLand12 matches, while a press on Tree clears the selection.
        string gameObjectName = eventData.pointerCurrentRaycast.gameObject.name;
        string subStr = "";
        if (gameObjectName.Length > "FarmLand".Length)
        {
            subStr = gameObjectName.Substring(0, "FarmLand".Length);
        }
        else
        {
            subStr = gameObjectName;
        }
        if (subStr != "FarmLand")
        {
            //把田地格子选择取消
            FarmLandManager.Instance.selectedFarmLandIndex = -1;
            QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_FarmLand_Selected);
            //关闭作物种植仓库界面
            QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Close_PlantCropsPanel);
            //关闭加速成熟界面
            QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Close_AccelerateCropsPanel);
        }
    }

    private void OnDraging()
    {
        if (!isDraging)
        {
            return;
        }

        // Movement pauses while the pointer is outside this object, though the drag itself stays
        // active.
        if (!isPointEnter)
        {
            return;
        }

        Vector3 moveamount = MousePositionToWorldPosition() - originPosition;
        Vector3 handleposition = originGroundPosition + moveamount;

        // Clamped to the same bounds as StartAutoMove: x from -6 to 8 and y from -2.5 to 2.5, with
        // z kept from drag start.
        if (handleposition.x < minX)
            handleposition.x = minX;
        else if (handleposition.x > maxX)
            handleposition.x = maxX;
        if (handleposition.y < minY)
            handleposition.y = minY;
        else if (handleposition.y > maxY)
            handleposition.y = maxY;

        targetGroundPosition = new Vector3(handleposition.x, handleposition.y, originGroundPosition.z);
        groundContainer.position = targetGroundPosition;
    }

    private void AutoMove()
    {
		// Moves 15% of the remaining distance each frame. Within 0.02 units it snaps to the
		// target, and the target keeps being reapplied every frame afterwards.
		groundContainer.position = Vector3.Lerp(groundContainer.position, autoMoveTargetPosition, 0.15f);
		if (Vector3.Distance(groundContainer.position, autoMoveTargetPosition) < 0.02f)
		{
            groundContainer.position = autoMoveTargetPosition;
        }
	}

    //开始自动移动
    public void StartAutoMove(Vector3 targetPosition)
    {
        // Clamps the requested target into the drag bounds before auto-move starts.
        if (targetPosition.x < minX)
            targetPosition.x = minX;
        else if (targetPosition.x > maxX)
            targetPosition.x = maxX;
        if (targetPosition.y < minY)
            targetPosition.y = minY;
        else if (targetPosition.y > maxY)
            targetPosition.y = maxY;

        autoMoveTargetPosition = targetPosition;
        isAutoMoving = true;
    }

    private Vector3 MousePositionToWorldPosition()
    {
        // Converts through the map camera and flattens z to 0, so only x and y affect drag
        // offsets.
        Vector3 mousePositionToWorld = MapManager.Instance.mapCamera.ScreenToWorldPoint(Input.mousePosition);
        return new Vector3(mousePositionToWorld.x, mousePositionToWorld.y, 0);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
    }
}
