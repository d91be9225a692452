/*
 * Finds launcher components by GameObject name and component type name and calls their public
 * methods through reflection. This code therefore needs no compile-time reference to the
 * launcher's type.
 */
using UnityEngine;

namespace YoukiaUnity.App
{
    /// <summary>
    /// 与启动器（Launcher）及平台组件之间按名字的反射调用
    /// </summary>
    public static class Reflection2
    {
        public static Component GetComponent(string gameObjectName, string componentName)
        {
            GameObject go = GameObject.Find(gameObjectName);
            // GameObject.Find only finds active objects, and an unknown name at either step gives
            // null.
            return go == null ? null : go.GetComponent(componentName);
        }

        /// <summary>
        /// 更新启动器的进度条（0-100）
        /// </summary>
        public static void SetLauncherProgress(int progress)
        {
            // With no active Launcher object, the call does nothing.
            Component launcher = GetComponent("Launcher", "Launcher");
            if (launcher != null)
            {
                // progress is boxed, and Invoke needs it to fit SetProgress's parameter type.
                launcher.ref_InvokeMethod_Inst_Public("SetProgress", progress);
            }
        }

        /// <summary>
        /// 通知启动器游戏已就绪，关闭其界面
        /// </summary>
        public static void LauncherComplete()
        {
            Component launcher = GetComponent("Launcher", "Launcher");
            if (launcher != null)
            {
                launcher.ref_InvokeMethod_Inst_Public("Complete");
            }
        }
    }
}
