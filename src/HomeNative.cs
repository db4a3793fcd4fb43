/*
 * Declares the native functions that the managed side calls, as static extern P/Invoke methods
 * with no managed state. They cover face tracking, recording, sharing, SLAM gestures, downloads
 * and GIF work. Most entry points come from VisageTrackerUnityPlugin; the per-face calls that take
 * a face index or face array come from VisageWrapper. Data comes back through return values, out
 * parameters, or arrays that the caller allocates and the native side fills. Nothing here checks
 * the order of calls, so any required sequence lives in the callers or on the native side.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// No DllImport here sets CharSet or CallingConvention, so strings are marshaled with the default
/// ANSI char set and every call uses the platform's default calling convention.
/// </summary>
public static class HomeNative
{
#region texture

	//binding, get and pass data
	[DllImport("VisageTrackerUnityPlugin")]
	public static extern void _bindTexture(int texID);

	//binding, get and pass data
	[DllImport("VisageTrackerUnityPlugin")]
	public static extern void _bindTextureMetal(System.IntPtr texID);
#endregion

#region face tracking data

	/// <summary>
	/// Fills six floats, tx..tz and rx..rz, for the face chosen by faceIndex; unlike most
	/// neighbours it is imported from VisageWrapper.
	/// </summary>
	[DllImport("VisageWrapper", EntryPoint = "_get3DData")]
	public static extern void _get3DData(out float tx, out float ty, out float tz, out float rx, out float ry, out float rz, int faceIndex);

	/// <summary>
	/// A bool return is marshaled by default as a 4-byte integer, so the native function must
	/// return a 32-bit value in which zero means false; width and height arrive through out
	/// parameters.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getCameraInfo")]
	public static extern bool _getCameraInfo(out int width, out int height);
#endregion

#region face tracking action units
	
	/// <summary>
	/// Returns the count as a plain int; the three calls after it each take an index or an array.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint="_getActionUnitCount")]
	public static extern int _getActionUnitCount();

	/// <summary>
	/// The name is returned as a raw IntPtr rather than a string, so the marshaler neither copies
	/// nor frees it; the caller reads the text itself, for example with Marshal.PtrToStringAnsi.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint="_getActionUnitName")]
	public static extern IntPtr _getActionUnitName(int index);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint="_getActionUnitUsed")]
	public static extern bool _getActionUnitUsed(int index);
	
	/// <summary>
	/// No length crosses the boundary: the array is pinned and passed as a bare pointer, so it must
	/// already hold at least as many elements as the native side writes.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint="_getActionUnitValues")]
	public static extern void _getActionUnitValues(float[] values);
#endregion // Action units

#region gaze tracking

	/// <summary>
	/// Same contract as _getActionUnitValues: direction is allocated by the caller at the size the
	/// native side expects, and the bool return reports the outcome.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint="_getGazeDirection")]
	public static extern bool _getGazeDirection(float[] direction);
#endregion

#region 2d and 3d feature points
	
	/// <summary>
	/// number is the only size sent; groups, indices and positions are passed as bare pointers, so
	/// each must be allocated for number points before the call.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint="_getFeaturePoints2D")]
	public static extern bool _getFeaturePoints2D(int number, int[] groups, int[] indices, float[] positions);

	/// <summary>
	/// Same array contract as _getFeaturePoints2D; only the entry point differs.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint="_getFeaturePoints3D")]
	public static extern bool _getFeaturePoints3D(int number, int[] groups, int[] indices, float[] positions);

	/// <summary>
	/// Same array contract as the two feature-point calls above it.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint="_getFeaturePoints3DRel")]
	public static extern bool _getFeaturePoints3DRel(int number, int[] groups, int[] indices, float[] positions);
#endregion

#region vtracker control

	/// <summary>
	/// Returns an int status to the caller; nothing in this class keeps or checks that value.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint="_track")]
	public static extern int _track();
	
	[DllImport("VisageTrackerUnityPlugin", EntryPoint="_grabFrame")]
	public static extern void _grabFrame();

	/// <summary>
	/// This class does not record whether _start has run, so managed code can call _start,
	/// _grabFrame and _track in any order.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint="_start")]
	public static extern void _start();

	/// <summary>
	/// The default marshaler turns a returned char* into a managed string and then frees the native
	/// buffer, so the native side must hand back memory the runtime can free.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint="_getUserToken")]
	public static extern string _getUserToken();

	[DllImport("VisageTrackerUnityPlugin", EntryPoint="_getUserAgent")]
	public static extern string _getUserAgent();
#endregion

#region my native call to unity
	/// <summary>
	/// Three ints are written through out parameters; no return value signals success.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getEmotionData")]
	public static extern void _getEmotionData(out int iHappiness, out int iAnger, out int iSurprise);

	/// <summary>
	/// Same pattern: three int out parameters with no status.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getFaceTrackingResult")]
	public static extern void _getFaceTrackingResult(out int iFaceX, out int iFaceY, out int iFaceZ);

	/// <summary>
	/// Two float out parameters; there is no bool result to say whether a face was found.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getFacePosition")]
	public static extern void _getFacePosition(out float fPX, out float fPY);

	/// <summary>
	/// Reports through an int out parameter rather than a bool, so the caller must test the number
	/// itself.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getIfFaceIn")]
	public static extern void _getIfFaceIn(out int iFaceIn);

	/// <summary>
	/// Two int out parameters, one for each side.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint="_getIfEyeClose")]
	public static extern void _getIfEyeClose(out int iEyeLeftClose, out int iEyeRightClose);

	/// <summary>
	/// The four recording calls (start, pause, resume and end) take no arguments and return
	/// nothing, so managed code gets no acknowledgement from them.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_startRecordingVideo")]
	public static extern void _startRecordingVideo();

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_pauseRecordingVideo")]
	public static extern void _pauseRecordingVideo();

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_resumRecordingVideo")]
	public static extern void _resumRecordingVideo();

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_endRecordingVideo")]
	public static extern void _endRecordingVideo();

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getCurrentLandingPagePath")]
	public static extern string _getCurrentLandingPagePath();

	/// <summary>
	/// Each share call passes only a video path string, marshaled as ANSI text, and returns
	/// nothing.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_unityShareToMusiclly")]
	public static extern void _unityShareToMusiclly(string strVideoPath);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_unityShareToInstagram")]
	public static extern void _unityShareToInstagram(string strVideoPath);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_unityShareToSnapchat")]
	public static extern void _unityShareToSnapchat(string strVideoPath);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_unityShareToFacebook")]
	public static extern void _unityShareToFacebook(string strVideoPath);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_unityShareToTwitter")]
	public static extern void _unityShareToTwitter(string strVideoPath);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_unityShareToMore")]
	public static extern void _unityShareToMore(string strVideoPath);

	/// <summary>
	/// Each install check writes its answer into an int out parameter.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_detectFacebookInstall")]
	public static extern void _detectFacebookInstall(out int _iInstall);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_detectMusicllyInstall")]
	public static extern void _detectMusicllyInstall(out int _iInstall);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_detectInstagramInstall")]
	public static extern void _detectInstagramInstall(out int _iInstall);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_detectSnapchatInstall")]
	public static extern void _detectSnapchatInstall(out int _iInstall);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_wantToBack")]
	public static extern void _wantToBack();

	/// <summary>
	/// Forms a setter/getter pair with _getCurrentInitSenceName; the stored name lives on the
	/// native side, not in this class.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_setCurrentInitSenceName")]
	public static extern void _setCurrentInitSenceName(string strName);

	/// <summary>
	/// Pairs with _setCurrentRecordVideoPath, which passes a path in the opposite direction.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getCurrentRecordVideoPath")]
	public static extern string _getCurrentRecordVideoPath();

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_unitySaveToAlbum")]
	public static extern void _unitySaveToAlbum(string strVideoPath);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getCurrentInitSenceName")]
	public static extern string _getCurrentInitSenceName();

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getMyAvatarPath")]
	public static extern string _getMyAvatarPath();

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getMyBooName")]
	public static extern string _getMyBooName();

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getCurrentFriendsCount")]
	public static extern void _getCurrentFriendsCount(out int _iCount);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getMyUserName")]
	public static extern string _getMyUserName();

	[DllImport("VisageTrackerUnityPlugin", EntryPoint="_getMyBooId")]
	public static extern string _getMyBooId();

	[DllImport("VisageTrackerUnityPlugin", EntryPoint="_getNetworkStatus")]
	public static extern int _getNetworkStatus();

	/// <summary>
	/// Takes a URL string and returns a string, which goes through the same string-return
	/// marshaling as the other getters.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint="_checkAndDownloadGIFImageWithURL")]
	public static extern string _checkAndDownloadGIFImageWithURL(string strURL);

    //获取当前人脸包围盒左上点与宽高
    [DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getFaceFrame")]
    public static extern bool _getFaceFrame(out float topLeftX, out float topLeftY, out float width,out float height);

	/// <summary>
	/// Three float out parameters plus a 4-byte bool result.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getMouth3DPoint")]
	public static extern bool _getMouth3DPoint(out float fX, out float fY, out float fZ);

	/// <summary>
	/// Takes a plain int. Casting a GameType works because that enum sets no explicit values:
	/// SlamGame casts to 3 and None to 0.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_setGameType")]
	public static extern void _setGameType(int _iType);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getMouthOpen")]
	public static extern void _getMouthOpen(out int _iMouthOpen);

	/// <summary>
	/// Imported from VisageWrapper: name is sent as ANSI text, and position is a caller-sized array
	/// with no length passed.
	/// </summary>
	[DllImport("VisageWrapper", EntryPoint = "_getFeaturePoints2DPosition")]
	public static extern void _getFeaturePoints2DPosition(string name,float[] position);

	/// <summary>
	/// vertexNumber and triangleNumber come back as outs, but vertices, triangles and texCoords are
	/// passed in already allocated. The counts from this same call therefore cannot size them; they
	/// must be large enough beforehand.
	/// </summary>
	[DllImport("VisageWrapper", EntryPoint = "_getFaceModel")]
	public static extern void _getFaceModel(out int vertexNumber, float[] vertices, out int triangleNumber, int[] triangles, float[] texCoords, int faceIndex);

	/// <summary>
	/// A single float out parameter.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getCameraFocus")]
	public static extern void _getCameraFocus(out float _focus);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getCurrentGameId")]
	public static extern string _getCurrentGameId();

	/// <summary>
	/// A bool returned with no parameters, marshaled as a 4-byte integer.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_bUseForLens")]
	public static extern bool _bUseForLens();
	/// <summary>
	/// Returns a string path through the default string-return marshaling.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getCurrentAssetBundlePath")]
	public static extern string _getCurrentAssetBundlePath();

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_unityStartGameToId")]
	public static extern void _unityStartGameToId(string strGameId);

	/// <summary>
	/// A single int out parameter.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getEyeBrow")]
	public static extern void _getEyeBrow(out int _eyeBrow);

	/// <summary>
	/// The calls from here to _EveryPlayReadyFor only send data to the native side: either nothing
	/// or one string, with no return value.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_LoadLensSceneOrAssetBundleOver")]
	public static extern void _LoadLensSceneOrAssetBundleOver();

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_LoadLensAssetBundleOver")]
	public static extern void _LoadLensAssetBundleOver(string assetName);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_capureScrrenShotFinish")]
	public static extern void _capureScrrenShotFinish();

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_EveryPlayRecordStop")]
	public static extern void _EveryPlayRecordStop(string videoPath);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_RecordingPermissionOk")]
	public static extern void _RecordingPermissionOk();

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_EveryPlayRecordStart")]
	public static extern void _EveryPlayRecordStart();

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_EveryPlayReadyFor")]
	public static extern void _EveryPlayReadyFor(string readyfor);

	/// <summary>
	/// Three position floats come back as out parameters.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getSlmARModlePosition")]
	public static extern void _getSlmARModlePosition(out float positionX, out float positionY, out float positionZ);

	/// <summary>
	/// Four components in x, y, z, w order, the same order UnityEngine.Quaternion's constructor
	/// takes.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getSlmARModleRotation")]
	public static extern void _getSlmARModleRotation(out float rotationX, out float rotationY, out float rotationZ, out float rotationW);

	/// <summary>
	/// Sends a start position to the native side as three float arguments.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_passStartPositonToSlmTracker")]
	public static extern void _passStartPositonToSlmTracker(float posX, float posY, float posZ);

	/// <summary>
	/// Passes a message string to the native side with no result.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_toast")]
	public static extern void _toast(string message);

	/// <summary>
	/// The flag is passed as text rather than a bool, so both sides must agree on its spelling.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_setUpComplete")]
	public static extern void _setUpComplete(string isChange);

	/// <summary>
	/// Passes a scene name as ANSI text.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_loadSceneComplete")]
	public static extern void _loadSceneComplete(string sceneName);

	/// <summary>
	/// Setter paired with _getCurrentRecordVideoPath.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_setCurrentRecordVideoPath")]
	public static extern void _setCurrentRecordVideoPath(string strVideoPath);

	/// <summary>
	/// _hideRecordBtn and _showRecordBtn take no arguments and return nothing.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_hideRecordBtn")]
	public static extern void _hideRecordBtn();

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_showRecordBtn")]
	public static extern void _showRecordBtn();

	/// <summary>
	/// _reloadData takes no arguments; _unityReloadData, below, passes a folder path.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_reloadData")]
	public static extern void _reloadData();

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_unityReloadData")]
	public static extern void _unityReloadData(string folderPath);

	/// <summary>
	/// A count travels as a string, so the caller formats it first; for example, 5 is sent as "5".
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_unityGifCount")]
	public static extern void _unityGifCount(string gifCount);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_unityAvatatPath")]
	public static extern void _unityAvatatPath(string avatatPath);

	/// <summary>
	/// The on/off state is sent as text, like isChange above.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_switchFlashLights")]
	public static extern void _switchFlashLights(string isLightOn);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_unityFeatureInvariant")]
	public static extern void _unityFeatureInvariant();

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_unityDownloadDataStatus")]
	public static extern void _unityDownloadDataStatus(string status);

	/// <summary>
	/// Passes a whole JSON document as one ANSI string.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_unityGifMainfest")]
	public static extern void _unityGifMainfest(string mainfestJson);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_unityTakePhotePath")]
	public static extern void _unityTakePhotePath(string photePath);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_unityDownloadProcess")]
	public static extern void _unityDownloadProcess(string process);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_unityScenarioName")]
	public static extern void _unityScenarioName(string scenarioName);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_unityDialogCallback")]
	public static extern void _unityDialogCallback(string type);

	/// <summary>
	/// The getters from here to _getCurrentUserInfoFolder return strings, including ones named as
	/// numeric settings.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getCurrentRenderGifSaveFolder")]
	public static extern string _getCurrentRenderGifSaveFolder();

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getCurrentGifBundlePath")]
	public static extern string _getCurrentGifBundlePath();

	/// <summary>
	/// The frame rate, width and height come back as strings, so callers must parse them, for
	/// example "30" to 30, and handle text that is not a number.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getCurrentGifFrameRate")]
	public static extern string _getCurrentGifFrameRate();

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getCurrentGifFrameWidth")]
	public static extern string _getCurrentGifFrameWidth();

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getCurrentGifFrameHeight")]
	public static extern string _getCurrentGifFrameHeight();

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getCurrentFeatureSaveBundleFolder")]
	public static extern string _getCurrentFeatureSaveBundleFolder();

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getCurrentUserInfoFolder")]
	public static extern string _getCurrentUserInfoFolder();

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_unityCallbacFeatureIsChanged")]
	public static extern void _unityCallbacFeatureIsChanged(string isChange);

	/// <summary>
	/// Four floats in x, y, z, w order, like _getSlmARModleRotation.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getSlmARPlaneRotation")]
	public static extern void _getSlmARPlaneRotation(out float rotationX,out float rotationY, out float rotationZ, out float rotationW);

	/// <summary>
	/// Reads a touch point; _didGetSlamTouchPoint below sends a point back with an on-target bool.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getSlamTouchPoint")]
	public static extern void _getSlamTouchPoint(out float pointX, out float pointY);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_didGetSlamTouchPoint")]
	public static extern void _didGetSlamTouchPoint(bool bOnTarget,float pointX,float pointY);

	/// <summary>
	/// Start and ongoing long-press points are read separately, and _didGetSlamLongPressPoint
	/// reports the result back.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getSlamStartLongPressPoint")]
	public static extern void _getSlamStartLongPressPoint(out float pointX, out float pointY);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getSlamLongPressPoint")]
	public static extern void _getSlamLongPressPoint(out float pointX, out float pointY);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_didGetSlamLongPressPoint")]
	public static extern void _didGetSlamLongPressPoint(bool bOnTarget,float pointX, float pointY);

	/// <summary>
	/// Returns two start touch points as x/y pairs plus a scale value, all as out floats.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getSlamStartScale")]
	public static extern void _getSlamStartScale(out float startPointX1, out float startPointY1, out float startPointX2, out float startPointY2, out float scaleValue);

	/// <summary>
	/// Only the current scale value comes back, without the touch points.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getSlamCurrentScale")]
	public static extern void _getSlamCurrentScale(out float scaleValue);

	/// <summary>
	/// Scale reporting comes in start, update and end calls, each carrying an on-target bool and
	/// the scale value.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_didGetSlamScaleStart")]
	public static extern void _didGetSlamScaleStart(bool bOnTarget,float scaleValue);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_didGetSlamScale")]
	public static extern void _didGetSlamScale(bool bOnTarget,float scaleValue);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_didGetSlamScaleEnd")]
	public static extern void _didGetSlamScaleEnd(bool bOnTarget,float scaleValue);
	/// <summary>
	/// Mirrors _getSlamStartScale: two start points plus a rotate value.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getSlamStartRotate")]
	public static extern void _getSlamStartRotate(out float startPointX1, out float startPointY1, out float startPointX2, out float startPointY2, out float rotateValue);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getSlamRotate")]
	public static extern void _getSlamRotate(out float rotateValue);

	/// <summary>
	/// Rotation reporting uses the same start, update and end pattern as scale.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_didGetSlamRotateStart")]
	public static extern void _didGetSlamRotateStart(bool bOnTarget,float rotateValue);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_didGetSlamRotate")]
	public static extern void _didGetSlamRotate(bool bOnTarget,float rotateValue);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_didGetSlamRotateEnd")]
	public static extern void _didGetSlamRotateEnd(bool bOnTarget,float rotateValue);

	/// <summary>
	/// Sends an int status to the native side.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_unityUpdateStatus")]
	public static extern void _unityUpdateStatus(int iStatus);

	/// <summary>
	/// A bool with no parameters, marshaled as a 4-byte integer.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getBNeedFaceBeauty")]
	public static extern bool _getBNeedFaceBeauty();

	/// <summary>
	/// Each download sequence reports an int status, then float progress, then a bool end result;
	/// there is one sequence for other resources and one for the JSON data.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_checkAndDownloadOtherEndWithStatus")]
	public static extern void _checkAndDownloadOtherEndWithStatus(int _iStatus);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_downloadOtherResProgress")]
	public static extern void _downloadOtherResProgress(float _fProgress);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_downloadOtherResEnd")]
	public static extern void _downloadOtherResEnd(bool _bSuccess);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_checkAndDownloadMyJsonEndWithStatus")]
	public static extern void _checkAndDownloadMyJsonEndWithStatus(int _iStatus);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_downloadMyJsonResProgress")]
	public static extern void _downloadMyJsonResProgress(float _fProgress);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_downloadMyJsonResEnd")]
	public static extern void _downloadMyJsonResEnd(bool _bSuccess);

	/// <summary>
	/// Single-path and double-path results are reported through separate calls; errors go through
	/// _margeGifFromNativeError as a string.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_margeGifFromNativeReceived")]
	public static extern void _margeGifFromNativeReceived(string path);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_margeDoubleGifFromNativeReceived")]
	public static extern void _margeDoubleGifFromNativeReceived(string path);

	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_margeGifFromNativeError")]
	public static extern void _margeGifFromNativeError(string strError);

	/// <summary>
	/// Imported from VisageWrapper; returns the face count as an int.
	/// </summary>
	[DllImport("VisageWrapper", EntryPoint = "_getFaceCount")]
	public static extern int _getFaceCount();

	/// <summary>
	/// Returns the device direction as a plain int.
	/// </summary>
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getDeviceDirection")]
	public static extern int _getDeviceDirection();

	/// <summary>
	/// Imported from VisageWrapper: iFaceIn is a caller-allocated int array with no length passed,
	/// so it must be large enough for every entry the native side writes.
	/// </summary>
	[DllImport("VisageWrapper", EntryPoint = "_getMultipleFaceIfFaceIn")]
	public static extern void _getMultipleFaceIfFaceIn(int[] iFaceIn);
#endregion
}
