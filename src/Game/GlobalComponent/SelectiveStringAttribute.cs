using UnityEngine;

namespace Game.GlobalComponent
{
    /// <summary>
    /// Marks a string field whose value is picked from the named list in the editor.
    /// </summary>
    public class SelectiveStringAttribute : PropertyAttribute
    {
        public readonly string ListName;

        public SelectiveStringAttribute(string listName)
        {
            ListName = listName;
        }
    }
}
