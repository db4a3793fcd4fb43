/*
 * Skin colour grid whose palette comes from the server. Start posts a request with type
 * "skincolor"; on success the "info" array in the result is turned into Color32 values, and
 * toggles are built from them. The static onEnable and onDisable events announce the grid's
 * visibility, and FeatureItemColorGrid listens to them. While enabled, the grid shows the download
 * blocker and takes over the shared scroll view. A failed request is only logged.
 */
using Jalnetro.NetWork;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Jalnetro.UI.Setup
{
    public class SkinColorItemGrid : ColorGrid
    {
        public ScrollRect scroll;
        public GameObject downloadingWindowBlocker;

        /// <summary>
        /// Static events, raised from OnEnable and OnDisable; listeners remove themselves when they
        /// are destroyed.
        /// </summary>
        public static UnityEvent onEnable = new UnityEvent();
        public static UnityEvent onDisable = new UnityEvent();

        protected override void Start()
        {
            base.Start();

            if (downloadingWindowBlocker == null)
            {
                Debug.LogError("Download blocker is missing!");
            }
            // The request is sent once, from Start; the toggles are built whenever the response
            // arrives.
            requestFeatureItemData();
        }

        private void OnEnable()
        {
            onEnable.Invoke();
            
            downloadingWindowBlocker.SetActive(true);

            scroll.content = GetComponent<RectTransform>();

        }

        private void OnDisable()
        {
            downloadingWindowBlocker.SetActive(false);

            onDisable.Invoke();
        }

        protected override void UpdateContentSize(RectTransform lastItem)
        {
            // Layout is handed to MixedLayoutGroup instead of sizing the content from lastItem.
            MixedLayoutGroup mixedLayout = GetComponent<MixedLayoutGroup>();
            if (mixedLayout != null)
            {
                mixedLayout.UpdateLayout();
            }
            else
            {
                Debug.LogError("MixedLayoutGroup is missing!");
            }
        }

        private void requestFeatureItemData()
        {
            Dictionary<string, string> paramDic = new Dictionary<string, string>();
            paramDic.Add("type", "skincolor");
            NetworkService.PostHttpRequest(JalneTroInterface.GET_BODY_LIST_INFO, paramDic, RequestSucces, RequestFail);

        }
        private void RequestSucces(Dictionary<string, object> RequestResultDic)
        {
            // If the result key is missing or the value is not JsonData, the grid is left
            // unchanged.
            if (RequestResultDic.ContainsKey(JalneTroInterface.REQUESTRS))
            {
				JsonData jsonResul = RequestResultDic[JalneTroInterface.REQUESTRS] as JsonData;

                if (jsonResul!=null)
                {
					// Converting to JSON text and back gives a separate JsonData for the "info"
					// value.
					JsonData jsonData = JsonMapper.ToObject(jsonResul["info"].ToJson());
                    CreatColorWithJsonData(jsonData);
                }
            }
        }
        /// <summary>
        /// 获取颜色数组数据
        /// </summary>
        /// <param name="jsonData"></param>
        void CreatColorWithJsonData(JsonData jsonData)
        {
            // The JsonData is enumerated as a collection, and each element is expected to be an
            // object with r, g, b and a fields.
            ArrayList arrList = new ArrayList(jsonData);
            object[] colerArr = arrList.ToArray();

            //是一个colors数组
            Debug.Log("颜色数组===" + colerArr.Length);
            Color32[] colors = new Color32[colerArr.Length];
            for (int i = 0; i < colerArr.Length; i++)
            {
                //取出r
                JsonData colorData = colerArr[i] as JsonData;
                Debug.Log("rrrrrrrrr=="+colorData["r"].ToJson());
                // Each channel is parsed from its text as a float and then cast to byte, which
                // drops any fraction. Values are on a 0–255 scale: "200" gives 200, and "1" gives
                // 1/255, not full intensity.
                float _r = System.Convert.ToSingle(colorData["r"].ToString());
                float _g = System.Convert.ToSingle(colorData["g"].ToString());
                float _b = System.Convert.ToSingle(colorData["b"].ToString());
                float _a = System.Convert.ToSingle(colorData["a"].ToString());
                //所以获取颜色明确
                colors[i] = new Color32((byte)_r, (byte)_g, (byte)_b, (byte)_a);
             }
            //创建界面颜色
            CreateColorToggles(colors);
        }
        /// <summary>
        /// Failure is only logged; no retry is made, and the grid keeps whatever toggles it already
        /// has.
        /// </summary>
        void RequestFail(Dictionary<string, string> RequestFailDic)
        {
            Debug.Log("请求失败=="+ RequestFailDic);
        }

    }
}
