/*
 * Shows a message board of the most recent lines and passes typed commands to ManagerGame.OnCMD.
 * Messages from any thread enter through AddMessage into a concurrent queue, and Update moves them
 * onto the board one per frame. Error and exception log entries are echoed in red.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Concurrent;
using System;

namespace MyCode
{
    public class TextBroadManager : MonoBehaviour
    {
        public uint buffsize = 11;
        public Image bkground;
        public Text broad;
        public InputField inputField;
        Queue<string> queue = new Queue<string>();
        static ConcurrentQueue<string> addqueue = new ConcurrentQueue<string>();
        public static TextBroadManager only;
        float lastshowtime = 0;
        private void Awake()
        {
            only = this;
            // Subscribed in Awake and removed in OnDestroy, so a destroyed board gets no more log
            // callbacks.
            Application.logMessageReceived += ReciveDebugLog;
        }
        private void OnDestroy()
        {
            Application.logMessageReceived -= ReciveDebugLog;
        }
        public void ReciveDebugLog(string logString, string stackTrace, LogType type)
        {
            // Log entries whose stack trace mentions Newtonsoft.Json are skipped.
            if (stackTrace.Contains("Newtonsoft.Json")) return;
            switch (type)
            {

                case LogType.Assert:
                    break;

                case LogType.Error:
                case LogType.Exception:
 
                    AddMessage(Tool.TextSetColor("red", "Error:" + logString));
                    break;

                case LogType.Warning:
                    break;

                case LogType.Log:
         
                    break;
            }
           
        }
        
        public void Dispear()
        {
            broad.text = null;
        }
        public void OnInputChange ()
        {
            bkground.enabled = true;
        }
        public void OnInputEnd ()
        {
            // Empty input is not sent. Either way, the field is cleared and the background hidden.
            if(inputField.text.Length > 0) ManagerGame.OnCMD(inputField.text);
            inputField.text = null;
            bkground.enabled = false;
        }


        public static void AddMessage (string str)
        {
          addqueue.Enqueue(str);
        }
        private void Update()
        {
            // At most one message per frame: a burst of ten takes ten frames to appear.
            if(addqueue.TryDequeue(out string str)) ShowMessage(str);
        }
        public void ShowMessage(string input)
        {
            // Messages over 600 characters are discarded outright, not trimmed.
            if (input.Length > 600) return;
            lastshowtime = Time.time;

            queue.Enqueue(input);
            // Keeps at most buffsize lines. With 11, the twelfth message pushes out the first.
            if (queue.Count > buffsize) queue.Dequeue();

            broad.text = DisPlayAllCount();
        }
        string DisPlayAllCount()
        {
            // Lines are joined oldest first with newlines, with no trailing newline.
            string re = null;
            foreach (var item in queue)
            {
                if (re == null) re = item;
                else re = re + "\n" + item;
            }
            return re;
        }

    }
}
