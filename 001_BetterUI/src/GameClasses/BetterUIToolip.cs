using HarmonyLib;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BetterUI.GameClasses {
    internal class BetterUIToolip {
        [HarmonyPatch(typeof(UITooltip), "UpdateTextElements")]
        public static class UITooltip_UpdateTextElements_Prefix {
            public static void Postfix(UITooltip __instance) {
                if(UITooltip.m_tooltip == null || __instance.m_text == "")
                    return;

                RectTransform rectTextTransform = Utils.FindChild(UITooltip.m_tooltip.transform, "Text") as RectTransform;
                RectTransform rectTopicTransform = Utils.FindChild(UITooltip.m_tooltip.transform, "Topic") as RectTransform;
                RectTransform rectPaperTransform = UITooltip.m_tooltip.transform.GetChild(0) as RectTransform;

                int splitLines = __instance.m_text.Split('\n').Length;
                if (splitLines > 50) {
                    __instance.m_text = "Текст не поместился (см описание в меню для крафта)";
                    rectTextTransform.GetComponent<Text>().text = __instance.m_text;
                }

                if (rectTextTransform != null && rectTopicTransform != null && rectPaperTransform != null) {
                    var str = __instance.m_text;
                    int maxSymbols = str.Split('\n').Max(s => s.Length);
                    float howWidth = 6f * maxSymbols;

                    var tpc = __instance.m_topic;
                    var length = tpc.Length;

                    float topicWidth = 15f * length; 
                    rectTextTransform.sizeDelta = new Vector2(howWidth, rectTextTransform.sizeDelta.y);
                    rectTopicTransform.sizeDelta = new Vector2(topicWidth, rectTopicTransform.sizeDelta.y);


                    rectPaperTransform.sizeDelta = new Vector2(Mathf.Max(howWidth, topicWidth) + 25, rectPaperTransform.sizeDelta.y);
                }
            }
        }
    }
}
