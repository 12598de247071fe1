// A plain stand-in for the Unity engine's UI Toolkit, not the engine itself: only the members that
// src/, the start and the tests call. Nothing is drawn; the start prints what the labels hold.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace UnityEngine.UIElements;

public enum DisplayStyle
{
    Flex,
    None
}

public class Style
{
    public DisplayStyle display;
}

public class VisualElement
{
    public string name;
    public readonly List<VisualElement> children = new List<VisualElement>();
    public readonly Style style = new Style();

    public T Q<T>(string name) where T : VisualElement => this is T match && this.name == name
        ? match : children.Select(child => child.Q<T>(name)).FirstOrDefault(found => found != null);
}

public class TextElement : VisualElement
{
    public string text;
}

public class Label : TextElement
{
}

public class Button : TextElement
{
    public event Action clicked;
    public void Click() => clicked?.Invoke();
}

public class UIDocument : Component
{
    public string uxmlPath;
    VisualElement root;
    public VisualElement rootVisualElement => root ??= Build(XElement.Load(uxmlPath));

    static VisualElement Build(XElement node)
    {
        VisualElement element = node.Name.LocalName switch
        {
            "Label" => new Label(),
            "Button" => new Button(),
            _ => new VisualElement()
        };
        element.name = (string)node.Attribute("name");
        if (element is TextElement textElement)
        {
            textElement.text = (string)node.Attribute("text");
        }
        foreach (XElement child in node.Elements())
        {
            element.children.Add(Build(child));
        }
        return element;
    }
}
