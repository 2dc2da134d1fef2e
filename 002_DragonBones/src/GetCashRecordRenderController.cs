/*
 * Fills one row of the withdraw record list: Awake finds the three text children by name, and
 * SetData copies a GetCashRecordInfo into them, adding the yuan sign to the amount.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// One row of the withdraw record: day, time and amount.
/// </summary>
public class GetCashRecordRenderController : MonoBehaviour
{
	private TextMeshProUGUI textDay;

	private TextMeshProUGUI textTime;

	private TextMeshProUGUI textCashCount;

	private void Awake()
	{
		textDay = transform.GetChildByName("TextDay").GetComponent<TextMeshProUGUI>();

		textTime = transform.GetChildByName("TextTime").GetComponent<TextMeshProUGUI>();

		textCashCount = transform.GetChildByName("TextCashCount").GetComponent<TextMeshProUGUI>();
	}

	public void SetData(GetCashRecordInfo data)
	{
		textDay.text = data.recoreDay;
		textTime.text = data.recoreTime;
		textCashCount.text = data.cashCount + "元";
	}
}
