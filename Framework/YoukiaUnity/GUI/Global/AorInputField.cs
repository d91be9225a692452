using UnityEngine.UI;

/// <summary>The kit's input field. In the global namespace: most callers import no namespace for it.</summary>
public class AorInputField : InputField
{
}
