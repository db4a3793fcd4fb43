/*
 * Holds the data for loading one body asset: asset type, target character, bundle names, sex, the
 * double-character assembler, a color, a flag, and a callback that receives the object itself.
 */
using System;
using UnityEngine;
using Jalnetro.Resources;
using Jalnetro.Characters;
using Utils;
using Jalnetro.NetWork;

public class BodyTypeData
{
    internal AssetType _assetType;
    internal Character _character;
    internal string _assetBundleName;

    internal string _sex;

    internal string _assetBundleSaveName;

    internal AssembleDoubleCharacter assembleDoubleCharacter;
    public Color _color;
    public bool bOtherBody;
    public Action<BodyTypeData> MyHanderAssembleCharacterItemBack;

}
