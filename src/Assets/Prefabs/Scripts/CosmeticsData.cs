/*
 * Asset that holds the cosmetic catalogues looked up by id, plus the default and recolor body
 * materials.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CosmeticsData", menuName = "CosmeticsData", order = 1)]
public class CosmeticsData : ScriptableObject
{
    public ColorData[] colorData;
    public EyesData[] eyesData;
    public MouthData[] mouthData;
    public HatData[] hatData;
    public BodyData[] bodyData;
    public Material defaultPlayerMaterial;
    public Material recolorMaterial;
}
