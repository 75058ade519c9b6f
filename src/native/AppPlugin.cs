/*
 * Wraps static methods of the Android Java classes plugin.Config and plugin.Utility, whose handles
 * are created once when the class loads. Init calls Java directly from the current thread, while
 * the other wrappers run their call through the app's RunOnUiThread. ShowPurchaseLog gets its Java
 * result back through that call as an object and casts it to int.
 */
using bririlin.unity.ui;
using bririlin.unity.native.util;
using bririlin.common.cfg;
using UnityEngine;

namespace native {
    static public class AppPlugin {

        private static AndroidJavaClass Config = new AndroidJavaClass("plugin.Config");
        private static AndroidJavaClass Utility = new AndroidJavaClass("plugin.Utility");

        //能動的に呼び出す
        static public void Init(int language, bool log, string licenseKey) {
            Config.CallStatic("init", language, log, licenseKey);
        }

        static public void Finish() {
            IApplication.GetCurrentApp().RunOnUiThread(() => {
                Config.CallStatic("finish");
            }, true);
        }

        /// <summary>
        /// Runs the Java call through AsyncThread and splits its single string result into an array
        /// with StringUtil.GetStrArray.
        /// </summary>
        static public string[] LaunchBonusFlow(string data, int requestCode) {
            string ret = AsyncThread.CallStatic(Utility, "launchBonusFlowAsync", data, requestCode);
            return StringUtil.GetStrArray(ret);
        }

        static public int ShowPurchaseLog(string title, int num, string text, bool log) {
            return (int)IApplication.GetCurrentApp().RunOnUiThread(() => {
                return Utility.CallStatic<int>("showPurchaseLog", title, num, text, log);
            }, true);
        }

        static public void LaunchMailer(string subject, string text) {
            IApplication.GetCurrentApp().RunOnUiThread(() => {
                Utility.CallStatic("launchMailer", subject, text);
            }, true);
        }
    }
}
