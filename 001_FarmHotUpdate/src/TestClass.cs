/*
 * Logs a line, then hands Test2 to VPTimerManager with a delay of 2 so that a second line is
 * logged later.
 */
using UnityEngine;

namespace FarmHotUpdate
{
    public class TestClass
    {
        public static void Test()
        {
            Debug.LogError("FarmHotUpdate Test  !!!");
            VPTimerManager.Instance.Invoke(Test2, 2);
        }

        public static void Test2()
        {
            Debug.LogError("FarmHotUpdate Test2  !!!");
        }
    }

}
