/*
 * On Awake, builds twelve child anchors in rows of four behind the role, with wider row gaps for a
 * Strategist, and returns their transforms by index.
 */
using BattleSystem;
using Demo;
using UnityEngine;

public class Phalanx : MonoBehaviour
{
    private GameObject[] _phalanxPositions;

    public void Awake()
    {
        int posCount = 12;
        int rowCount = 4;
        var role = gameObject.GetComponent<RoleView>().GetController<BattleRoleController>().BattleRole;
        float extraRow = role.Data.ArmsType == EArmsType.Strategist ? 3 : 2;
        _phalanxPositions = new GameObject[posCount];
        for(int i = 0; i < posCount; i++)
        {
            _phalanxPositions[i] = new GameObject("Phalanx#" + i);
            _phalanxPositions[i].transform.SetParent(transform);

            // For i = 5 and a non-Strategist: column 1 gives x = (−1.5 + 1)·1.5 = −0.75, and row
            // 5/4 = 1 gives z = (−1.5 − 1·2·0.7)·1.5 = −4.35.
            _phalanxPositions[i].transform.transform.localPosition = new Vector3(-1.5f + i % rowCount, 0,  -1.5f - i / rowCount * extraRow * 0.7f) * 1.5f;
            _phalanxPositions[i].transform.transform.localRotation = new Quaternion(0, 0, 0, 1);
            _phalanxPositions[i].transform.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    public Transform GetPhalanxPoint(int index)
    {
        // Valid indices are 0 to 11.
        return _phalanxPositions[index].transform;
    }
}
