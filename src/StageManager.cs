using System.Collections.Generic;
using Sirenix.OdinInspector;
using Utf8Json;
using UnityEngine;
using System;
using System.Text;

namespace MyCode {
    public class StageManager : MonoBehaviour {
        public static StageManager only;
        public Dictionary<uint, Dancer> AllDancer = new Dictionary<uint, Dancer>();
        private uint lastid = 98;

        string musicurl;
        public string MusicUrl {
            get => musicurl;
            set {
                musicurl = value;
                if (value != ManagerGame.only.RudioStream.url) {
                    ManagerGame.only.RudioStream.Stop();
                    ManagerGame.only.RudioStream.url = value;
                }
                ManagerGame.only.RudioStream.Play();
            }
        }
#if UNITY_EDITOR
        [Button("UpdateMV")]
        public void UpdateMVDANCEs() {
            Dancer[] dancers = gameObject.GetComponentsInChildren<Dancer>();
            AllTrigerArray = gameObject.GetComponentsInChildren<choosetriger>();
            foreach (var item in dancers) {
                try {
                    AllDancer.Add(item.DancerID, item);
                }
                catch (Exception e) {
                    Debug.LogError($"add DancerDic E:{e.Message}");
                }
            }
            if (AllDancer.Count != AllTrigerArray.Length)
                Debug.LogError($"triger != Dancer:{AllTrigerArray.Length}|{AllDancer.Count}");
            for (uint i = 0; i < AllTrigerArray.Length; i++) {
                if (AllDancer.TryGetValue(i, out var dancer)) {
                    AllTrigerArray[i].dancer = dancer;
                    AllTrigerArray[i].TrigerID = dancer.DancerID;
                }
                else
                    Debug.LogError($"{i}dancer for trigers no exist");
            }
        }
#endif
        public Transform[] loclStckPos;
        public Dancer[] LocalStageDancers;
        choosetriger[] AllTrigerArray;

        private void Awake() {
            only = this;
            Dancer[] dancers = gameObject.GetComponentsInChildren<Dancer>();
            AllTrigerArray = gameObject.GetComponentsInChildren<choosetriger>();
            foreach (var item in dancers) {
                try {
                    AllDancer.Add(item.DancerID, item);
                }
                catch (Exception e) {
                    Debug.LogError($"add DancerDic E:{e.Message}");
                }
            }
            if (AllDancer.Count != AllTrigerArray.Length)
                Debug.LogError($"triger != Dancer:{AllTrigerArray.Length}|{AllDancer.Count}");
            for (uint i = 0; i < AllTrigerArray.Length; i++) {
                if (AllDancer.TryGetValue(i, out var dancer)) {
                    AllTrigerArray[i].dancer = dancer;
                    AllTrigerArray[i].TrigerID = dancer.DancerID;
                }
                else
                    Debug.LogError($"{i}dancer for trigers no exist");
            }
            if (loclStckPos != null) {
                if (loclStckPos.Length > 0) {
                    LocalStageDancers = new Dancer[loclStckPos.Length];
                }
                else
                    Debug.LogError($"StacksPos 0");
            }
            else
                Debug.LogError($"StacksPos Null");
        }
        public uint CurrentSelectDancerID {
            get => lastid;
            set {
                if (AllDancer.TryGetValue(lastid, out var last)) {
                    last.Animtor.SetBool("OnSelect", false);
                    last.Animtor.SetBool("OnChoose", false);
                }
                if (AllDancer.TryGetValue(value, out var curt)) {
                    curt.Animtor.SetBool("OnChoose", true);
                }
                lastid = value;
            }
        }
        public static void OnReciveCMD(stage Info) {

            var stackarray = Info.stacks;

            if (Tool.IsURL(Info.url)) {
                only.MusicUrl = Info.url;
            }
            Debug.Log($"recive stacks:{Encoding.UTF8.GetString(Utf8Json.JsonSerializer.Serialize(Info))}");
            if (stackarray != null) {
                foreach (var item in stackarray) {
                    PutDancerInStack(item.Key, item.Value.dancerid, item.Value.animid, item.Value.animfixtime);
                }
            }
        }

        public static void PutDancerBackToTriger(uint dancerid) {
            if (only.AllDancer.TryGetValue(dancerid, out var dancer)) {
                if (dancerid >= 0 && dancerid < only.AllTrigerArray.Length) {
                    for (int i = 0; i < only.LocalStageDancers.Length; i++) {
                        if (only.LocalStageDancers[i] != null) {
                            if (only.LocalStageDancers[i].DancerID == dancerid) {
                                only.LocalStageDancers[i] = null;
                            }
                        }
                    }
                    only.AllTrigerArray[dancerid].dancer = dancer;
                }
                else
                    Debug.LogError($"can't put dacner backer,error stackid:{dancerid}");
            }
            else
                Debug.LogError($"can't put dacner backer,error dancerid:{dancerid}");
        }
        public static void PutDancerInStack(uint restackid, uint newdancerid, uint animid, float animtime) {
            if (restackid >= 0 && restackid < only.loclStckPos.Length) {
                if (newdancerid >= 0 && newdancerid < only.AllDancer.Count) {
                    //原来区域有舞者
                    Dancer lastdancer = only.LocalStageDancers[restackid];
                    Transform setpos = only.loclStckPos[restackid];
                    if (lastdancer != null) {
                        PutDancerBackToTriger(lastdancer.DancerID);
                        Debug.Log($"本地卡槽{restackid}有舞者:{lastdancer.name}");
                    }
                    if (only.AllDancer.TryGetValue(newdancerid, out var dancer)) {
                        if (dancer.isdancing)
                            PutDancerBackToTriger(newdancerid);
                        if (newdancerid >= 0 && newdancerid < only.AllTrigerArray.Length)
                            only.AllTrigerArray[newdancerid].dancer = null;
                        else
                            Debug.LogError($"can't put dacner backer,error stackid:{newdancerid}");
                        Debug.Log($"本地卡槽{restackid}放入舞者:{newdancerid}|animid:{animid}|animtime:{animtime}");
                        dancer.Animtor.applyRootMotion = true;
                        dancer.Animtor.PlayInFixedTime($"{animid}",1,animtime);
                        dancer.transform.position = setpos.position;
                        dancer.transform.rotation = setpos.rotation;
                        only.LocalStageDancers[restackid] = dancer;
                        dancer.isdancing = true;
                    }
                    else
                        Debug.LogError($"can't find remote dancerid:{newdancerid}");
                }
                else
                    Debug.LogError($"dancer not correspond:re{newdancerid}|localdancerid{only.AllDancer.Count}");
            }
            else
                Debug.LogError($"stack not correspond:re{restackid}|locallengeh{only.LocalStageDancers.Length}");
        }
    }
}
