/*
 * Builds a bindable tree of TreeNode objects that mirrors a Newtonsoft JSON document for a viewer.
 * Each property or array element gets one node holding its value token, a display Tag and a
 * computed path. CreateTree makes the root and BuildTree recurses: objects and arrays get child
 * nodes, while leaf values are only stored. RebuildTree replaces one node's subtree from edited
 * JSON text, and UpdateUpwards then writes the new value into each ancestor's token up to the
 * root. Descendants walks the nodes depth first in document order, and IsChildOf and IsParentOf
 * compare ancestry.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Mvvm;

namespace NomNom.Models
{
    public class TreeNode : BindableBase
    {
        private bool _isExpanded;
        private bool _isSelected;
        private string _tag;

        //
        // Data
        //
        //   Determine whether this node is data or not in viewer.
        //

        public bool IsData => !IsFolding;

        public bool IsExpanded {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        //
        // Folding
        //
        //   Allocated only JObject and JArray.
        //

        public bool IsFolding => Children.Any();

        //
        // Root
        //
        //   The root has no parent.
        //

        public bool IsRoot => Parent == null;

        //
        // Select
        //
        //   Indicates data is selected in viewer.
        //

        public bool IsSelected {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        //
        // Children
        //
        //   Other notes than JObject and JArray has no children, so the value is always empty.
        //

        public ObservableCollection<TreeNode> Children { get; } = new();

        //
        // Path
        //
        //   Other notes than JProperty and JValue always return empty.
        //

        public string Path {
            get {
                // Only the root has no parent, and its path is empty.
                if (Parent == null)
                {
                    return string.Empty;
                }

                // Children of the root start the path without a leading dot.
                if (Parent.IsRoot)
                {
                    return Name;
                }

                if (Parent.Value is JArray)
                {
                    // Array element names already carry brackets, so no dot is inserted: "Items"
                    // plus "[2]" gives "Items[2]".
                    return Parent.Path + Name;
                }

                if (Parent.Value is JObject)
                {
                    // A property under an object at "PlayerStateData" gives
                    // "PlayerStateData.Units".
                    return $"{Parent.Path}.{Name}";
                }

                return string.Empty;
            }
        }

        //
        // Node (JProperty)
        //

        public string Name { get; init; }

        public TreeNode Parent { get; init; }

        //
        // Tag
        //
        //   Displayed characters in viewer.
        //

        public string Tag {
            get => _tag;
            private set => SetProperty(ref _tag, value);
        }

        //
        // Value
        //

        public JToken Value { get; set; }

        //
        // Overrides
        //

        public override string ToString()
        {
            return (string.IsNullOrEmpty(Path) ? Name : Path) ?? base.ToString();
        }

        //
        // Initialize
        //

        public static TreeNode CreateTree(JObject jsonObject, string name)
        {
            // The root is the only node created without a Parent, which is what IsRoot tests.
            var tree = new TreeNode {
                IsExpanded = true,
                IsSelected = true,
                Name       = name,
                Tag        = name
            };

            BuildTree(tree, jsonObject);

            return tree;
        }

        private static void BuildTree(TreeNode node, JToken token)
        {
            if (token is JObject jobject)
            {
                // An object gets no node of its own; its properties become children of the node
                // that holds it, so a property node's Value is the property's value, not the
                // JProperty.
                node.Value = token;

                foreach (var nextToken in jobject.Children())
                {
                    BuildTree(node, nextToken);
                }
            }
            else if (token is JProperty jproperty)
            {
                var n = new TreeNode {
                    Name   = jproperty.Name,
                    Parent = node,
                    Tag    = GetTag(jproperty.Name, jproperty.Value),
                };

                node.Children.Add(n);
                BuildTree(n, jproperty.Value);
            }
            else if (token is JArray jarray)
            {
                node.Value = token;

                foreach (var nextToken in jarray)
                {
                    // The name is taken from the element's own path starting at the last '[', so
                    // "a.b[2]" yields "[2]".
                    var name = nextToken.Path[nextToken.Path.LastIndexOf('[')..];

                    var n = new TreeNode {
                        Name   = name,
                        Parent = node,
                        Tag    = GetTag(name, nextToken),
                    };

                    node.Children.Add(n);
                    BuildTree(n, nextToken);
                }
            }
            else
            {
                node.Value = token;
            }
        }

        //
        // Update
        //

        public void RebuildTree(string value)
        {
            var token = JsonConvert.DeserializeObject<JToken>(value);

            if (IsFolding)
            {
                // Old children are dropped before BuildTree adds nodes for the new token and
                // replaces Value.
                Children.Clear();
            }

            BuildTree(this, token);
            // The tag is recomputed because the value, and so the count or text it shows, may have
            // changed.
            Tag = GetTag(Name, token);

            UpdateUpwards();
        }

        private void UpdateUpwards()
        {
            if (Parent == null)
            {
                return;
            }

            if (Parent.Value is JArray)
            {
                var name  = Name;
                // The brackets are stripped from the name, so "[3]" gives index 3 in the parent
                // array.
                var index = Convert.ToInt32(name[1..(name.Length - 1)]);

                Parent.Value[index] = Value;
            }
            else
            {
                Parent.Value[Name] = Value;
            }

            // The recursion stops at the root, whose Parent is null.
            Parent.UpdateUpwards();
        }

        //
        // Iterator
        //
        //   https://stackoverflow.com/questions/10305844/how-to-use-recursive-lambda-expressions/10305950#10305950
        //

        public IEnumerable<TreeNode> Descendants()
        {
            // The stack is seeded with this node, so it is yielded first.
            var nodes = new Stack<TreeNode>(new[] { this });

            while (nodes.Any())
            {
                var node = nodes.Pop();
                yield return node;

                // Children are pushed in reverse so the first child is popped next, which gives
                // pre-order in document order.
                foreach (var n in node.Children.Reverse())
                {
                    nodes.Push(n);
                }
            }
        }

        private static string GetTag(string key, JToken value)
        {
            if (value is JArray jarray)
            {
                // An array of 3 items gives "Items: [3]", and an object gives "Name: {}".
                return $"{key}: [{jarray.Count}]";
            }

            if (value is JObject)
            {
                return key + ": {}";
            }

            var s = value.ToString();

            // A value whose text is empty shows only the key; otherwise it shows "Count: 5".
            return string.IsNullOrEmpty(s) ? key : key + ": " + s;
        }

        //
        // Relational
        //

        public bool IsChildOf(TreeNode node)
        {
            // A null node is never an ancestor.
            if (node == null)
            {
                return false;
            }

            // True against any root, for the node itself, and when the other node is among this
            // node's ancestors.
            return node.IsRoot || (!IsRoot && (this == node || Parent.IsChildOf(node)));
        }

        public bool IsParentOf(TreeNode node)
        {
            if (node == null)
            {
                return false;
            }

            // Mirrors IsChildOf: a root counts as parent of any node, and a root node is never a
            // child of a non-root node.
            return IsRoot || (!node.IsRoot && node.IsChildOf(this));
        }
    }
}
