/*
 * Controls an embedded web view through the Android class plugin.WebBox, creating the class handle
 * once and sending every call through the app's RunOnUiThread. Create and Visible get their
 * lambda's result back through that call as an object and cast it to bool. Create always yields
 * true once the Java create call has returned, so its result carries no information from Java.
 */
using System;
using bririlin.unity.ui;
using UnityEngine;

namespace native {
    public static class WebBoxPlugin {

        private static AndroidJavaClass WebBox = new AndroidJavaClass("plugin.WebBox");

        public static bool Create() {
            return (bool)IApplication.GetCurrentApp().RunOnUiThread(() => {
                WebBox.CallStatic("create");
                return true;
            }, true);
        }

        public static void SetViewRect(int x, int y, int width, int height) {
            IApplication.GetCurrentApp().RunOnUiThread(() => {
                WebBox.CallStatic("setViewRect", x, y, width, height);
            }, true);
        }

        public static void LoadUrl(String url) {
            IApplication.GetCurrentApp().RunOnUiThread(() => {
                WebBox.CallStatic("loadUrl", url);
            } , true);
        }

        public static void Dispose() {
            IApplication.GetCurrentApp().RunOnUiThread(() => {
                WebBox.CallStatic("dispose");
            }, true);
        }

        public static bool Visible() {
            return (bool)IApplication.GetCurrentApp().RunOnUiThread(() => {
                return WebBox.CallStatic<bool>("visible");
            }, true);
        }

        public static void SetVisible(bool visible) {
            IApplication.GetCurrentApp().RunOnUiThread(() => {
                WebBox.CallStatic("setVisible", visible);
            }, true);
        }
    }
}
