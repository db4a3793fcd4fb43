/*
 * On Awake, posts a request for the body-type list, sending the profile's sex as "0" for male and
 * "1" otherwise. On success it builds one Toggle per returned entry under this object. Each toggle
 * joins this object's ToggleGroup, and only the first starts switched on. The container widens by
 * one grid cell plus spacing per entry so the grid fits. A failed request is only logged.
 */
using System;
using UnityEngine;
using Jalnetro.Resources;
using System.Collections.Generic;
using LitJson;
using UnityEngine.UI;
using Jalnetro.NetWork;
public class FeatureTypeInit : MonoBehaviour
{

    private GameObject go;
    public GameObject featurePrefab;
    // Use this for initialization
    void Awake()
    {
        string isChange = PlayerPrefs.GetString(JalneTroInterface.ISCHANGE);
        Debug.Log("isChange:" + PlayerPrefs.GetString(JalneTroInterface.ISCHANGE));
        requestFeatureType();
    }

    void Start()
    {

    }

    void Update()
    {

    }

    private void requestFeatureType()
    {
        Debug.Log("sex:" + CharacterProfile.instance.sex);
        string sex;
        // Any value other than Sex.male, including a default one, maps to "1".
        if (CharacterProfile.instance.sex == Sex.male)
        {
            sex = "0";
        }
        else
        {
            sex = "1";
        }
        Dictionary<string, string> Parameter = new Dictionary<string, string>();
        Parameter.Add("sex", sex);
        NetworkService.PostHttpRequest(JalneTroInterface.GET_BODY_TYPE_LIST_INFO, Parameter, GetBodyTypeList, RequestFail);
    }

    private void GetBodyTypeList(Dictionary<string, System.Object> RequestResultDic)
    {
        // A response without the REQUESTRS key, or whose value is not JsonData, is dropped without
        // any error shown.
        if (RequestResultDic.ContainsKey(JalneTroInterface.REQUESTRS))
        {
            JsonData jsonData = RequestResultDic[JalneTroInterface.REQUESTRS] as JsonData;
            if (jsonData != null)
            {
                Debug.Log("BodyTypeData:" + jsonData["body_type"].ToString());
                // The body_type node is parsed again from its JSON text into a separate JsonData;
                // initFeatureGrid reads it as an array indexed 0..Count-1.
                JsonData body_type_data = JsonMapper.ToObject(jsonData["body_type"].ToJson());
                initFeatureGrid(body_type_data);
            }
        }
    }

    private void RequestFail(Dictionary<string, string> RequestFailDic)
    {
        Debug.Log(RequestFailDic);
    }

    public void initFeatureGrid(JsonData jd)
    {
        for (int i = 0; i < jd.Count; i++)
        {
            Debug.Log(jd[i]["normal_icon"] + "-" + jd[i]["pressed_icon"] + "-" + jd[i]["type"]);
            go = Instantiate(featurePrefab, transform.position, Quaternion.identity);
            go.transform.SetParent(transform);
            // Every toggle is first set off and only index 0 set on, before it joins the group.
            go.transform.GetComponent<Toggle>().isOn = false;
            if (i == 0)
            {
                go.transform.GetComponent<Toggle>().isOn = true;
            }
            go.transform.GetComponent<Toggle>().group = gameObject.GetComponent<ToggleGroup>();
            // Worked example: with cell width 100, spacing 10 and a start width of 0, three
            // entries give widths 110, 220 and 330; the height is kept.
            gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(gameObject.GetComponent<RectTransform>().sizeDelta.x + GetComponent<GridLayoutGroup>().cellSize.x + GetComponent<GridLayoutGroup>().spacing.x, gameObject.GetComponent<RectTransform>().sizeDelta.y);
        }
    }
}
