using System.Text;
using TMPro;
using UnityEngine;

/// <summary>
/// Only renders text; editor_controller fills the public fields.
/// </summary>
public class details_display : MonoBehaviour
{
    public TMP_Text text;
    
    public string blockNum = "0";
    public string blockName = "null";
    public string blockDesc = "null";
    public string effectNum = "0";
    public string posX = "0";
    public string posY = "0";
    
    // last string
    private string lastText;
    
    void Update()
    {
        // Create a new text string based on the block's information
        string newText = new StringBuilder()
            .AppendLine("Block ID: " + blockNum)
            .AppendLine("Block Name: " + blockName)
            .AppendLine("Block Desc: " + blockDesc)
            .AppendLine("Effect ID: " + effectNum)
            .AppendLine("X: " + posX)
            .AppendLine("Y: " + posY)
            .ToString();

        // Update the text only if it has changed
        if (newText != lastText)
        {
            text.text = newText;
            lastText = newText; // Store the new text for comparison
        }
    }
}
