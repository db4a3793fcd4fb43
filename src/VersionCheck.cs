/*
 * On start, posts the stored res_version to the version-check endpoint through
 * NetworkService.PostHttpRequest. On success, the response's is_change value is stored in
 * PlayerPrefs under JalneTroInterface.ISCHANGE. On failure, the error message is only logged.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalnetro.NetWork;
using System.Collections.Generic;
using LitJson;
public class VersionCheck : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
 
        Dictionary<string, string> mapDictionary = new Dictionary<string, string>();
        // A first run with nothing stored sends "0".
        if (PlayerPrefs.HasKey("res_version"))
        {
            mapDictionary.Add("res_version", PlayerPrefs.GetString("res_version"));
        }
        else
        {
            mapDictionary.Add("res_version", "0");
        }
        Debug.Log("PlayerPrefs.GetString(=="+ PlayerPrefs.GetString("res_version"));
        NetworkService.PostHttpRequest(JalneTroInterface.GET_VERSION_CHECK, mapDictionary, GetNewRsVersion, RequestFail);
    }

    private void GetNewRsVersion(Dictionary<string, object> RequestResultDic)
    {
        if (RequestResultDic.ContainsKey(JalneTroInterface.REQUESTRS))
        {
            Debug.Log(RequestResultDic[JalneTroInterface.REQUESTRS]);
            // A result that is not JsonData is skipped, leaving the stored flag unchanged.
            JsonData requestDataJD = RequestResultDic[JalneTroInterface.REQUESTRS] as JsonData;
            if (requestDataJD != null)
            {
                // Stored as a string under JalneTroInterface.ISCHANGE for other code to read. A
                // missing is_change field throws here.
                string result_is_change = requestDataJD["is_change"].ToString();
                PlayerPrefs.SetString(JalneTroInterface.ISCHANGE, result_is_change);
            }

        }
    }

    private void RequestFail(Dictionary<string, string> RequestFailDic)
    {

        // Without an error message entry, only the dictionary itself is logged.
        if (RequestFailDic.ContainsKey(JalneTroInterface.ERRORMESSAGE))
        {
            Debug.Log(RequestFailDic[JalneTroInterface.ERRORMESSAGE]);

            JsonData errorMessageJD = (JsonData)RequestFailDic[JalneTroInterface.ERRORMESSAGE];

            if (errorMessageJD != null)
            {
                string msg = errorMessageJD.ToString();

                Debug.Log("ERRORMESSAGE==" + msg);
            }

        }
        Debug.Log(RequestFailDic);
    }

    // Update is called once per frame
    void Update()
    {

    }


}
