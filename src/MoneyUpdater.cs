/*
 * Keeps a text label showing the current money, floored and grouped by thousands.
 */
using UnityEngine;
using TMPro;

public class MoneyUpdater : MonoBehaviour {
    [SerializeField]
    private TextMeshProUGUI Text;

    private void OnEnable() {
        GameManager.MoneyChanged += MoneyChanged;
    }

    private void OnDisable() {
        GameManager.MoneyChanged -= MoneyChanged;
    }

    private void MoneyChanged(float newMoney) {
        // Floors before formatting: 12345.7 shows as 12,345 and 0 shows as 0.
        Text.text = string.Format("{0:###,##0}", Mathf.Floor(newMoney));
    }

    private void Start() {
        Text = GetComponent<TextMeshProUGUI>();
    }
}
