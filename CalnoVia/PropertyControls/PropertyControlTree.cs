/*
 * Shows a list of XML value elements as an editable tree, where each child element named "p" with
 * a "k" key becomes one tree node, and lets the user add, edit, delete, check and rearrange items
 * with a tool strip, dialogs and drag and drop. The constructor finds the tree's value element,
 * creating an empty one if needed, and fills the tree recursively through AddItemsToTree,
 * AddItemToTree and SetNodePropertiesFromElement. Every node keeps its element in Tag, so each
 * operation first changes the tree and then the XML, as MoveElementToMatchNode does after a move.
 * Attribute "o" stores whether a node is expanded, and "c" marks changed items when tracking is
 * on. EnableControls sets the buttons again after each selection change or edit.
 */
using FlatCake;
using FlatCake.Controls;
using FlatCake.FlatOptions;
using FlatCake.Menu;
using CalnoVia.Controls;
using CalnoVia.Properties;
using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.Windows;
using CalnoVia.WinForms;
using CalnoVia.Xml;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.Versioning;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using System.Xml;

namespace CalnoVia.PropertyControls
{
	public class PropertyControlTree: PropertyControl
	{
		/// <summary>
		/// Walks up the Parent chain, starting with the control itself, and returns the first
		/// PropertyControlTree it finds, or null once the top of the chain is passed.
		/// </summary>
		public static PropertyControlTree? GetTreeFromControl(Control control)
		{
			while (control != null)
			{
				if (control is PropertyControlTree treeControl)
					return treeControl;
				control = control.Parent!;
			}
			return null;
		}

		#region Constructor

		public PropertyControlTree(PropertiesContext pc, PropertyDefinitionTree pd): base(pc, pd)
		{
			// Must run first: every designer field used below stays null until InitializeComponent
			// creates it.
			InitializeComponent();
			treeView!.ShowNodeToolTips = ShowListItemToolTips;

			toolStrip1!.Renderer = new FlatToolStripRenderer();
			foreach (var item in toolStrip1.Items)
			{
				if (item is ToolStripItem toolStripItem)
					toolStripItem.Margin = new Padding(0);
			}

			#pragma warning disable CA1416 // This call site is reachable on all platforms. 'Font' is unsupported on: 'ios', 'maccatalyst', 'tvos'
			// Bold copy of the tree font, used for items marked as changed; this control owns it
			// and disposes it in Dispose.
			fontBold = new Font(treeView!.Font.FontFamily, treeView.Font.Size, FontStyle.Bold);
			#pragma warning restore CA1416 // This call site is reachable on all platforms. 'Font' is unsupported on: 'ios', 'maccatalyst', 'tvos'

			propertyDefinitionTree = pd;

			base.Padding = new Padding(0);
			// A list definition is shown as one labelled field of a property sheet; any other tree
			// fills its parent, hides the label and spreads the tree over the panel width with its
			// own border.
			if (pd is PropertyDefinitionList)
			{
				SetLabelText(label!, _pd.Name);
			}
			else
			{
				Dock = DockStyle.Fill;
				label!.Enabled = false;
				label.Visible = false;
				treeView.Border = true;
				treeView.Left = 0;
				treeView.Width = panel!.Width;
				toolStrip1!.Left = 0;
				// With the tool strip moved to Left 0 and its designer width of 181, the minimum
				// width becomes 181; the minimum height is taken from the tree view.
				MinimumSize = new Size(toolStrip1.Left + toolStrip1.Width, treeView.MinimumSize.Height);
			}

			treeView.ShowRootLines = pd.ShowRootLines;

			trackChanges = pd.TrackChanges;
			showCheckboxes = pd.ShowCheckbox;
			showIcons = pd.ShowIcon;

			treeView.CheckBoxes = showCheckboxes;

			// The Explain context menu is only created when the definition names an explain
			// handler, so ExplainClick can only run when explainHandler is set.
			if (!pd.ExplainHandlerName.IsNullOrEmpty())
			{
				explainHandler = HandlerLoader<IExplainHandler>.GetHandler(pd.ExplainHandlerName);

				ToolStripMenuItem mi = new ToolStripMenuItem(pc.GetName("ui.menu-explain"));
				mi.Click += ExplainClick;

				treeView.ContextMenuStrip = new ContextMenuStrip();
				Options.SetLabelFont(treeView.ContextMenuStrip);
				treeView.ContextMenuStrip.Items.Add(mi);
			}

			treeValueElement = GetTreeValueElement()!;

			// Filling between BeginUpdate and EndUpdate avoids a redraw for each added node; the
			// first root node is then selected so the edit buttons have a target.
			treeView.SuspendLayout();
			treeView.BeginUpdate();

				AddItemsToTree(treeView.Nodes, treeValueElement, 0);
				if (treeView.Nodes.Count > 0)
					treeView.SelectedNode = treeView.Nodes[0];

			treeView.EndUpdate();
			// Fills the Add drop-down and the tool tips before EnableControls sets the button
			// states.
			RefreshUserInterface();
			treeView.ResumeLayout();

			EnableControls();

			// Options.Changed is a static event, so this subscription is removed again in Dispose.
			Options.Changed += FlatCake_Changed!;

			UpdateColorsAndFonts();
		}

		private void FlatCake_Changed(object sender, EventArgs e)
		{
			UpdateColorsAndFonts();
		}

		/// <summary>
		/// Runs at the end of construction and again on every Options.Changed. The icon list is
		/// only attached when the definition asks for icons.
		/// </summary>
		private void UpdateColorsAndFonts()
		{
			if (showIcons)
				treeView!.ImageList = PropertyFontIcons.ListIcons;

			Options.SetLabelFont(toolStrip1!);
			if (treeView!.ContextMenuStrip != null)
				Options.SetLabelFont(treeView.ContextMenuStrip);
		}

		/// <summary>
		/// Returns the value element stored under _pd.Key in the parent element. If there is none,
		/// an empty one is created, and the file's Changed flag is put back to its old value so
		/// that just showing the control does not mark the file as modified.
		/// </summary>
		private XmlElement? GetTreeValueElement()
		{
			if (_pc.File == null)
				throw new InitializationException("File");

			XmlElement? valueElement = _pc.File.GetValueElement(_pc.ParentElement!, _pd.Key);

			if (valueElement == null)
			{
				bool changedPreviously = _pc.File.Changed;
				valueElement = _pc.File.SetPropertyValue(_pc.ParentElement!, _pd.Key, string.Empty);
				_pc.File.Changed = changedPreviously;
			}
			return valueElement;
		}

		#endregion

		#region Parent container color and border

		protected override void OnParentChanged(System.EventArgs e)
		{
			base.OnParentChanged(e);

			// Only change the border if this tree is not used as a field of
			// a property sheet (PropertyDefinitionList). Property sheets are always contained
			// in a border panel that defines the border and background colors.

			if (propertyDefinitionTree is not PropertyDefinitionList)
			{
				// When the parent is set, we know if there is a border panel containing this
				// property control

				if (Parent?.Parent is BorderPanel panel)
				{
					// Set the border width to zero so the parent BorderPanel doesn't draw its border.
					panel.BorderWidth = 0;
				}
			}
		}

		#endregion

		#region Tree Value

		/// <summary>
		/// Static, so it affects every instance; it is read only in the constructor, so changing it
		/// has no effect on trees that already exist.
		/// </summary>
		public static bool ShowListItemToolTips { get; set; } 

		/// <summary>
		/// The getter returns the element of the selected node, or null. The setter searches only
		/// the root nodes; an element of a nested node is not found, and the selection stays as it
		/// was.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public XmlElement? CurrentItem
		{
			get
			{
				TreeNode? node = treeView!.SelectedNode;
				if (node != null)
				{
					if (node.Tag is XmlElement element)
						return element;
				}
				return null;
			}

			set
			{
				foreach (TreeNode node in treeView!.Nodes)
				{
					if (value == node.Tag as XmlElement)
					{
						treeView!.SelectedNode = node;
						return;
					}
				}
			}
		}

		#endregion

		#region Add Button Menu

		/// <summary>
		/// Rebuilds the Add drop-down with one entry per allowed member group key, and clears it
		/// first so repeated RefreshUserInterface calls add no duplicates. The key is stored in
		/// each item's Tag for AddButton_Click; a missing icon falls back to the icon of the tree's
		/// own key.
		/// </summary>
		private void AddGroupsToAddMenu()
		{
			loadingProperty = true;

			toolStripButtonAdd!.DropDownItems.Clear();

			foreach (string key in propertyDefinitionTree!.AllowedMemberGroupKeys)
			{
				ToolStripMenuItem item = new ToolStripMenuItem();
				toolStripButtonAdd.DropDownItems.Add(item);
				if (showIcons)
				{
					item.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
					item.ImageScaling = ToolStripItemImageScaling.None;
					Image? image = PropertyFontIcons.MenuIcons.Images[key];
					if (image == null)
						image = PropertyFontIcons.MenuIcons.Images[propertyDefinitionTree!.Key];
					item.Image = image;
				}
				else
				{
					item.DisplayStyle = ToolStripItemDisplayStyle.Text;
				}

				item.Text = GetPropertyName(key);
				item.Tag = key;

				item.Click += AddButton_Click;
			}

			loadingProperty = false;
		}
		#endregion

		#region Populate Tree

		/// <summary>
		/// Recursively add items to the tree from the XmlElement containing a set of value elements
		/// within one node of the tree.
		/// </summary>
		/// <param name="parentNodes">Parent node collection to which tree items are added</param>
		/// <param name="valueElement">Value element containing child nodes to add to the tree</param>
		/// <param name="relativeDepth">Relative depth from parent, used when checking group maximum depth</param>
		private void AddItemsToTree(TreeNodeCollection parentNodes, XmlElement valueElement, int relativeDepth)
		{
			// Only child elements named "p" are items; any other child node is ignored.
			var childNodeList = valueElement.GetNodeList("p");
			for (int i = 0; i < childNodeList!.Count; i++)
			{
				AddItemToTree(parentNodes, (XmlElement)childNodeList[i]!, relativeDepth);
			}
		}

		/// <summary>
		/// Recursively add item value and child values of item to tree
		/// </summary>
		/// <param name="parentNode">Tree node to add new tree node to obtain TreeNodeCollection to use:
		/// May be null to add the new node to the tree root</param>
		/// <param name="valueElement">Value element for item to add to tree</param>
		/// <param name="relativeDepth">Relative depth of item being added to the tree</param>
		/// <returns>The added tree node</returns>
		private TreeNode? AddItemToTree(TreeNode? parentNode, XmlElement valueElement, int relativeDepth)
		{
			if (parentNode != null)
				return AddItemToTree(parentNode.Nodes, valueElement, relativeDepth);
			else
				return AddItemToTree(treeView!.Nodes, valueElement, relativeDepth);
		}

		/// <summary>
		/// Creates a node only when the element's "k" key names a definition group; otherwise it
		/// returns null and none of that element's children are visited. Children are added below
		/// the new node one level deeper. Containers expand when "o" is greater than 0 and collapse
		/// when it is 0 or missing (the default -1).
		/// </summary>
		private TreeNode? AddItemToTree(TreeNodeCollection parentNodes, XmlElement valueElement, int relativeDepth)
		{
			TreeNode? addedTreeNode = null;
			string key = valueElement.GetAttributeValue("k", "");
			if (_pc.Definitions.IsDefinitionGroupItem(key))
			{
				PropertyDefinitionGroup itemDef = _pc.Definitions.GetGroup(key);
				addedTreeNode = parentNodes.Add(string.Empty);
				SetNodePropertiesFromElement(addedTreeNode, valueElement, key);

				AddItemsToTree(addedTreeNode.Nodes, valueElement, relativeDepth + 1);

				// Expand nodes if they are containers
				if (itemDef.IsContainer())
				{
					if (valueElement.GetAttributeInteger("o", -1) > 0)
						addedTreeNode.Expand();
					else
						addedTreeNode.Collapse();
				}
			}
			return addedTreeNode;
		}

		#endregion

		#region Add Button

		/// <summary>
		/// The key comes from the Tag set in AddGroupsToAddMenu; items with an empty key do
		/// nothing.
		/// </summary>
		private void AddButton_Click(object? sender, EventArgs e)
		{
			if (sender is ToolStripItem item)
			{
				if (item.Tag is string key)
				{
					if (key.IsNullOrEmpty() == false)
						AddItem(key);
				}
			}
		}

		/// <summary>
		/// Adds a new item of the given group key. The new item goes into the nearest container at
		/// or above the selected node, or into the tree's root value element when there is no such
		/// container. Example: if a plain item inside container X is selected, the new item becomes
		/// the last child of X.
		/// </summary>
		public void AddItem(string key)
		{
			if (treeValueElement == null)
				return;

			TreeNode? containerNode = GetContainerNode(treeView!.SelectedNode);

			// The element is created detached and is only attached after the dialog returns OK, so
			// a cancelled add leaves no trace in the XML.
			XmlElement addValueElement = CreateValueElement(key);
			XmlElement? containerValueElement = GetValueElementFromNode(containerNode);

			if (containerValueElement == null)
				containerValueElement = treeValueElement;

			// The depth passed is one more than the container's depth, because the new item will
			// sit one level below it.
			if (ShowPropertiesForm(addValueElement, key, kOperationAdd, GetTreeDepth(containerValueElement) + 1) == DialogResult.OK)
			{
				containerNode?.Expand();

				if (trackChanges)
					addValueElement.SetAttribute("c", "1");

				// The node is added before the element is appended; both go to the end of their
				// collections, so tree order and XML order still match.
				treeView!.SelectedNode = AddItemToTree(containerNode, addValueElement, 0);
				containerValueElement.AppendChild(addValueElement);
				DoPropertyValueChanged();

				if (log.IsDebugEnabled)
					log.Debug("Added {0}", key);
			}

			EnableControls();
		}

		#endregion

		#region Tree Node Actions

		/// <summary>
		/// Called from AfterCheck. The flag is stored as "1" for checked and "0" for unchecked, and
		/// it is written only when it differs from the checkbox. When SetNodePropertiesFromElement
		/// sets Checked from the stored value, the event that follows finds them equal and changes
		/// nothing.
		/// </summary>
		private void SetItemEnabledFromNode(TreeNode node)
		{
			if (node.Tag is XmlElement element)
			{
				if (_pc.File == null)
					throw new InitializationException("File");

				if (("1" == _pc.File.GetValueString(element, kKeyItemEnabled)) != node.Checked)
				{
					_pc.File.SetPropertyValue(element, kKeyItemEnabled, node.Checked? "1" : "0");

					if (propertyDefinitionTree!.TrackChanges)
						element.SetAttribute(kChangedAttribute, "1");

					DoPropertyValueChanged();
				}
			}
		}

		/// <summary>
		/// Binds a node to its element through Tag and takes text, checkbox, icon, font and tool
		/// tip from the element and its group definition. The title comes from the definition, so
		/// it can reflect values stored in the element.
		/// </summary>
		private void SetNodePropertiesFromElement(TreeNode node, XmlElement element, string key)
		{
			if (_pc.File == null)
				throw new InitializationException("File");

			node.Tag = element;
			if (showCheckboxes)
				node.Checked = "1" == _pc.File.GetValueString(element, kKeyItemEnabled);

			var elementDef = _pc.Definitions.GetGroup(key);
			node.Text = elementDef.GetTitle(_pc, element);

			if (showIcons)
			{
				int imageIndex = PropertyFontIcons.ListIcons.Images.IndexOfKey(key);
				if (imageIndex == -1)
					imageIndex = PropertyFontIcons.ListIcons.Images.IndexOfKey(propertyDefinitionTree!.Key);
				node.ImageIndex = imageIndex;
				node.SelectedImageIndex = imageIndex;
			}

			Font font = treeView!.Font;
			// Bold marks items whose "c" attribute is "1", and only while change tracking is on.
			if (propertyDefinitionTree!.TrackChanges && element.GetAttribute(kChangedAttribute) == "1")
			{
				font = fontBold;
			}
			node.NodeFont = font;

			node.ToolTipText = elementDef.Name;
		}

		private void EditButton_Click(object? sender, EventArgs e)
		{
			if (treeView!.SelectedNode != null)
			{
				EditNode(treeView.SelectedNode);
			}
		}

		/// <summary>
		/// Does nothing for a null node or for a node whose Tag is not an XmlElement.
		/// </summary>
		public void EditNode(TreeNode? node)
		{
			if (node != null)
			{
				log.Info("Editing node {0}", node.Text);
				if (node.Tag is XmlElement element)
				{
					EditItem(element);
				}
			}
		}

		/// <summary>
		/// Edits an existing item in a dialog. Depth is the element's own depth, unlike AddItem,
		/// which adds one.
		/// </summary>
		private void EditItem(XmlElement oldElement)
		{
			string key = oldElement.GetAttribute("k");

			// Work on a duplicate of the value node. If the edits are accepted by the user,
			// replace the value in the value tree and update the tree node.

			XmlElement newElement = (XmlElement)oldElement.Clone();

			if (ShowPropertiesForm(newElement, key, kOperationEdit, GetTreeDepth(oldElement)) == DialogResult.OK)
			{
				// Both callers of EditNode pass the selected node, so the node being edited is the
				// selected one.
				TreeNode editedNode = treeView!.SelectedNode!;

				if (trackChanges)
					newElement.SetAttribute(kChangedAttribute, "1");

				// The node is rebound to the new element before that element replaces the old one
				// in the XML.
				SetNodePropertiesFromElement(editedNode, newElement, key);
				ReplaceElement(editedNode, oldElement, newElement);

				DoPropertyValueChanged();

				if (log.IsDebugEnabled)
					log.Debug("Edited {0}", key);
			}

			EnableControls();
		}

		/// <summary>
		/// Replace the old value element with the edited one. For containers, rebuild the
		/// child nodes of the current node.
		/// </summary>
		private void ReplaceElement(TreeNode currentNode, XmlElement oldElement, XmlElement newElement)
		{
			// The new element takes the exact position of the old one, so its siblings keep their
			// order.
			oldElement.ParentNode!.ReplaceChild(newElement, oldElement);

			// If the definition is a container, rebuild the tree to update descendants.
			// Expand only the current node, not all nodes.

			PropertyDefinition? def = GetDefinition(oldElement);
			// The child nodes of a container still hold elements from the old subtree, which is no
			// longer in the document, so they are rebuilt from the new element's children.
			if (def != null && def.IsContainer())
			{
				bool isExpanded = currentNode!.IsExpanded;

				currentNode.Nodes.Clear();
				AddItemsToTree(currentNode.Nodes, newElement, 1);

				currentNode.TreeView!.SelectedNode = currentNode;

				if (isExpanded)
					currentNode.Expand();
				else
					currentNode.Collapse();
			}
		}
		#endregion

		#region Delete Tree Item

		/// <summary>
		/// Deletable items are removed from both the XML and the tree. For an item that cannot be
		/// deleted, the selected node is unchecked instead; through AfterCheck, its "item.enabled"
		/// value becomes "0".
		/// </summary>
		public void DeleteNode(TreeNode nodeToDelete)
		{
			if (_pc.File == null)
				throw new InitializationException("File");

			if (NodeIsDeletable(nodeToDelete))
			{
				if (nodeToDelete.Tag is XmlElement element)
				{
					element.ParentNode!.RemoveChild(element);
					_pc.File.Changed = true;
					nodeToDelete.Remove();

					DoPropertyValueChanged();
				}
			}
			else
			{
				TreeNode? node = treeView!.SelectedNode;
				if (node != null)
				{
					node.Checked = false;
				}
			}
		}

		private void DeleteButton_Click(object? sender, EventArgs e)
		{
			if (treeView!.SelectedNode != null)
			{
				log.Info("Delete button clicked, selected node is {0}", treeView!.SelectedNode.Text);
				DeleteNode(treeView.SelectedNode);
			}
		}
		#endregion

		#region Properties Form

		// The depth is passed to the properties form and its descendants.
		private int GetTreeDepth(XmlElement targetElement)
		{
			int depth = 0;
			while (true)
			{
				string key = targetElement.GetAttributeValue("k", "");
				if (_pc.Definitions[key] is PropertyDefinitionTree)
					break;
				if (targetElement.ParentNode is not XmlElement parentElement)
					break;
				targetElement = parentElement;
				depth++;
			}
			return depth;
		}

		/// <summary>
		/// Shows the editor dialog for an item and returns its result. A group with no sub-groups
		/// and no properties needs no dialog and counts as OK at once.
		/// </summary>
		private DialogResult ShowPropertiesForm(XmlElement userItemElement, string key,
			string operation, int depth)
		{
			if (_pc.File == null)
				throw new InitializationException("File");

			DialogResult result = DialogResult.Cancel;
			bool changedPreviously = _pc.File.Changed;

			PropertyDefinitionGroup itemDef = _pc.Definitions.GetGroup(key);

			// If there are no children, the PropertyItem editor form isn't needed.
			// Simply return OK.

			if (itemDef.Groups.Count == 0 && itemDef.Properties.Count == 0)
			{
				DoPropertyValueChanged();
				return DialogResult.OK;
			}

			// Copy the context to a new PropertyContext

			PropertiesContext pc = _pc.ShallowCopy();

			// Set the PropertyItem key and the values element that holds it

			pc.DefinitionsGroupKey = key;
			// The copied context points at the item's own element, so the form reads and writes
			// values inside it; for an add, this is still the detached element.
			pc.ParentElement = userItemElement;

			pc.DepthInTreeItem = depth;

			// Initial values are assigned only for new items, so an edit keeps the values already
			// stored.
			if (operation == kOperationAdd)
			{
				itemDef.AssignInitialValues(pc);
			}

			IGroupDialogHandler dialogHandler;
			if (!string.IsNullOrEmpty(itemDef.DialogHandlerName))
				dialogHandler = HandlerLoader<IGroupDialogHandler>.GetHandler(itemDef.DialogHandlerName, pc, key, operation == kOperationAdd);
			else
				dialogHandler = new GroupDialogHandlerDefault();

			try
			{
				using (FormPropertyEditor formValuesEdit = new FormPropertyEditor())
				{
					formValuesEdit.Text = GetEditorWindowTitle(operation, key);
					formValuesEdit.DialogHandler = dialogHandler;
					formValuesEdit.Initialize(pc);
					formValuesEdit.Load += Form_FormLoad;
					formValuesEdit.FormClosing += Form_FormClosing;
					Form? ownerForm = this.GetOwnerForm();
					if (ownerForm != null)
						result = formValuesEdit.ShowDialog(ownerForm);
					else
						result = formValuesEdit.ShowDialog();

					if (log.IsDebugEnabled)
						log.Debug("ShowPropertiesForm ({1}) result={0} for {2}, depth={3}",
							result.ToString(), operation, key, depth.ToString());

					// After Cancel or any result other than OK, the file's Changed flag goes back
					// to its state before the dialog, so values changed during the dialog do not
					// mark the file as modified.
					if (result != DialogResult.OK)
						_pc.File.Changed = changedPreviously;
				}
				return result;
			}
			catch (Exception ex)
			{
				log.Error("{0} threw an exception: {1}", nameof(FormPropertyEditor), ex.Message);
				throw;
			}
		}

		/// <summary>
		/// Looks up "ui.items-add-window-title" or "ui.items-edit-window-title" as a format string
		/// and puts the display name of the key into its placeholders.
		/// </summary>
		private string GetEditorWindowTitle(string operation, string key)
		{
			string operationString = GetPropertyName("ui.items-" + operation + "-window-title");
			string keyString = GetPropertyName(key);
			return string.Format(operationString, keyString);
		}

		/// <summary>
		/// Saves the dialog's placement and splitter position in the shared context, so the next
		/// dialog opens the same way.
		/// </summary>
		private void Form_FormClosing(object? sender, FormClosingEventArgs e)
		{
			if (sender is not FormPropertyEditor form)
				return;

			_pc.ItemEditorWindowPlacement = WindowPlacement.GetPlacement(form);
			_pc.EditorWindowSplitterDistance = form.SplitterDistance;
		}

		private static void ShowFormSize(string caption, Form form, string windowPlacementXml)
		{
			log.Info("Window size and location - {0}", caption);
			log.Info("Location={0}, Size={1}", form.Location.ToString(), form.Size.ToString());
			log.Info(windowPlacementXml);
		}

		/// <summary>
		/// Restores the placement saved by Form_FormClosing, if there is one, and keeps the window
		/// on screen.
		/// </summary>
		private void Form_FormLoad(object? sender, EventArgs e)
		{
			if (sender is FormPropertyEditor form)
			{
				if (!_pc.ItemEditorWindowPlacement.IsNullOrEmpty())
				{
					WindowPlacement.SetPlacement(form, _pc.ItemEditorWindowPlacement!);
					WindowVisible.EnsureVisible(form, 50, 50);
				}

				form.SplitterDistance = _pc.EditorWindowSplitterDistance;
			}
		}


		#endregion

		#region Node Methods

		/// <summary>
		/// Returns the node itself if its definition is a container, and otherwise checks each
		/// parent in turn. It returns null when there is no node, the node has no element, or no
		/// ancestor is a container; callers then use the tree's root value element.
		/// </summary>
		private TreeNode? GetContainerNode(TreeNode? node)
		{
			var valueElement = GetValueElementFromNode(node);
			if (valueElement != null)
			{
				var def = GetDefinition(valueElement);
				if (def != null && def.IsContainer())
				{
					return node;
				}
				return GetContainerNode(node!.Parent);
			}

			// No currently selected node, add to tree root.
			return null;
		}

		private PropertyDefinition? GetDefinition(TreeNode? node)
		{
			var valueElement = GetValueElementFromNode(node);
			return GetDefinition(valueElement);
		}

		/// <summary>
		/// Looks up the definition by the element's "k" attribute; it returns null for a null
		/// element.
		/// </summary>
		private PropertyDefinition? GetDefinition(XmlElement? valueElement)
		{
			if (valueElement != null)
			{
				string key = valueElement!.GetAttribute("k");
				return _pc.Definitions[key];
			}
			return null;
		}

		private static XmlElement? GetValueElementFromNode(TreeNode? node)
		{
			if (node != null)
				return node.Tag as XmlElement;
			return null;
		}

		/// <summary>
		/// Only the last child of a nested node can move left; it moves to just after its parent,
		/// so the order of the other items stays the same.
		/// </summary>
		private static bool NodeCanMoveLeft(TreeNode node)
		{
			return node.NextNode == null && node.Parent != null;
		}

		/// <summary>
		/// A node can move right only when the node just before it is a container; the node then
		/// becomes that container's last child.
		/// </summary>
		private bool NodeCanMoveRight(TreeNode node)
		{
			TreeNode? preceeding = node.PrevNode;
			return preceeding != null && NodeAllowDrop(preceeding);
		}

		private bool NodeAllowDrop(TreeNode node)
		{
			// A node allows drop if its user item definition is a container.

			if (node.Tag is XmlElement element)
			{
				string key = element.GetAttributeValue("k", "");
				PropertyDefinitionGroup itemDef = _pc.Definitions.GetGroup(key);

				return (itemDef).IsContainer();
			}
			return false;
		}

		private static bool NodeCanMoveUp(TreeNode node)
		{
			return node.PrevNode != null;
		}

		private static bool NodeCanMoveDown(TreeNode node)
		{
			return node.NextNode != null;
		}

		/// <summary>
		/// Nodes without an element or without a definition count as not deletable.
		/// </summary>
		private bool NodeIsDeletable(TreeNode? node)
		{
			PropertyDefinition? def = GetDefinition(node);
			if (def == null)
				return false;
			return def.IsDeletable();
		}

		#endregion

		#region Move Tree Item

		private TreeNodeCollection GetParentNodes(TreeNode node)
		{
			if (node.Parent != null)
				return node.Parent.Nodes;
			else
				return treeView!.Nodes;
		}

		/// <summary>
		/// Called after a node has been moved in the tree, to make the XML match its new place. The
		/// element goes into the parent node's element, or into the tree's root element for root
		/// nodes, right after the previous sibling's element; with no previous sibling, InsertAfter
		/// with a null reference puts it first.
		/// </summary>
		private void MoveElementToMatchNode(TreeNode nodeToMove)
		{
			if (nodeToMove.Tag is not XmlElement moveElement)
				return;

			if (_pc.File == null)
				throw new InitializationException("File");

			XmlElement valuesContainer = treeValueElement!;
			if (nodeToMove.Parent?.Tag is XmlElement parentValueElement)
				valuesContainer = parentValueElement;

			XmlElement? addAfterElement = null;
			if (nodeToMove.PrevNode?.Tag is XmlElement prevValueElement)
				addAfterElement = prevValueElement;

			moveElement.ParentNode!.RemoveChild(moveElement);
			valuesContainer.InsertAfter(moveElement, addAfterElement);
			_pc.File.Changed = true;

			DoPropertyValueChanged();
		}

		#region Tool Strip Buttons

		/// <summary>
		/// Each move handler checks the same rule that EnableControls uses, then selects the node
		/// again, because removing it from its collection takes away the selection.
		/// </summary>
		private void MoveDown_Click(object? sender, EventArgs e)
		{
			TreeNode? node = treeView!.SelectedNode;
			if (node != null)
			{
				log.Debug("MoveDown button clicked, selected node is {0}", node.Text);
				if (NodeCanMoveDown(node))
				{
					MoveNodeUpOrDown(node, 1);
					node.TreeView!.SelectedNode = node;
				}
			}
		}

		private void MoveLeft_Click(object? sender, EventArgs e)
		{
			TreeNode? node = treeView!.SelectedNode;
			if (node != null)
			{
				log.Debug("MoveLeft button clicked, selected node is {0}", node.Text);
				if (NodeCanMoveLeft(node))
				{
					MoveNodeLeft(node);
					node.TreeView!.SelectedNode = node;
				}
			}
		}

		private void MoveUp_Click(object? sender, EventArgs e)
		{
			TreeNode? node = treeView!.SelectedNode;
			if (node != null)
			{
				log.Debug("MoveUp button clicked, selected node is {0}", node.Text);
				if (NodeCanMoveUp(node))
				{
					MoveNodeUpOrDown(node, -1);
					node.TreeView!.SelectedNode = node;
				}
			}
		}

		private void MoveRight_Click(object? sender, EventArgs e)
		{
			TreeNode? node = treeView!.SelectedNode;
			if (node != null)
			{
				log.Debug("MoveRight button clicked, selected node is {0}", node.Text);
				if (NodeCanMoveRight(node))
				{
					MoveNodeRight(node);
					node.TreeView!.SelectedNode = node;
				}
			}
		}

		#endregion

		/// <summary>
		/// Example: if the parent is at index 2 among its own siblings, the node is inserted at
		/// index 3, right after its parent.
		/// </summary>
		private void MoveNodeLeft(TreeNode nodeToMove)
		{
			TreeNodeCollection oldParentNodes = GetParentNodes(nodeToMove);
			TreeNodeCollection newParentNodes = GetParentNodes(nodeToMove.Parent!);
			int insertAfterIndex = newParentNodes.IndexOf(nodeToMove.Parent);

			oldParentNodes.Remove(nodeToMove);
			newParentNodes.Insert(insertAfterIndex + 1, nodeToMove);
			MoveElementToMatchNode(nodeToMove);
		}

		private void MoveNodeRight(TreeNode nodeToMove)
		{
			TreeNodeCollection oldParentNodes = GetParentNodes(nodeToMove);
			TreeNodeCollection newParentNodes = nodeToMove.PrevNode!.Nodes;  // Never null because already checked

			oldParentNodes.Remove(nodeToMove);
			newParentNodes.Add(nodeToMove);
			MoveElementToMatchNode(nodeToMove);
		}

		/// <summary>
		/// The index is read before removal. Example: at index 3, delta -1 inserts at 2; delta +1
		/// inserts at 4 of the shortened collection, which places the node after its old next
		/// sibling.
		/// </summary>
		private void MoveNodeUpOrDown(TreeNode nodeToMove, int delta)
		{
			TreeNodeCollection parentNodes = GetParentNodes(nodeToMove);
			int index = parentNodes.IndexOf(nodeToMove);

			parentNodes.Remove(nodeToMove);
			parentNodes.Insert(index + delta, nodeToMove);

			MoveElementToMatchNode(nodeToMove);
		}

		#endregion

		#region Tree View Events

		/// <summary>
		/// Fires both for clicks and when Checked is set from code; SetItemEnabledFromNode ignores
		/// values that have not changed.
		/// </summary>
		private void TreeView_AfterCheck(object? sender, TreeViewEventArgs e)
		{
			if (e.Node != null)
			{
				SetItemEnabledFromNode(e.Node);
			}
		}

		private void TreeView_AfterCollapse(object? sender, TreeViewEventArgs e)
		{
			TreeNode? node = e.Node;
			if (node != null)
				NodeUpdateOpenAttribute(node, e.Action);
		}

		private void TreeView_AfterExpand(object? sender, TreeViewEventArgs e)
		{
			TreeNode? node = e.Node;
			if (node != null)
				NodeUpdateOpenAttribute(node, e.Action);
		}

		/// <summary>
		/// Records the expanded state in the element's "o" attribute, which AddItemToTree reads
		/// when the tree is filled.
		/// </summary>
		private static void NodeUpdateOpenAttribute(TreeNode node, TreeViewAction action)
		{
			if (node != null)
			{
				if (node.Tag is XmlElement element)
					element.SetAttribute("o", node.IsExpanded ? "1" : "0");
			}
		}

		// When the selected node changes, update the tool button states

		private void TreeView_AfterSelect(object? sender, TreeViewEventArgs e)
		{
			// DoEditStateChanged passes on the tree view as the sender.
			EnableControls();
			DoEditStateChanged(sender);
		}

		// Disallow moving nodes into non-containers.
		private void TreeView_AllowDropNode(object? sender, DragNodeOverEventArgs e)
		{
			// Only blocks drops on nodes that are not containers; otherwise the effect offered by
			// the tree view is kept.
			TreeNode? node = e.TargetNode;
			if (node != null)
			{
				// Drop in tree white space does not target a node.
				if (!NodeAllowDrop(node))
				{
					e.AllowedEffect = DragDropEffects.None;
				}
			}
		}

		/// <summary>
		/// Clicking empty space clears the selection, so Add then targets the root level.
		/// </summary>
		private void TreeView_MouseClick(object? sender, MouseEventArgs e)
		{
			// If you click an empty area, clear the selection
			if (treeView!.GetNodeAt(e.X, e.Y) == null)
			{
				treeView.SelectedNode = null;
			}
			EnableControls();
		}

		private void TreeView_MouseDown(object? sender, MouseEventArgs e)
		{
			TreeNode? nodeOver = treeView!.GetNodeAt(e.X, e.Y);
			log.Debug("TreeView_MouseDown, nodeOver=" + (nodeOver != null? nodeOver.Text : "null"));
			if (nodeOver == null)
			{
				treeView.SelectedNode = null;
			}
			EnableControls();
		}

		// Select a tree node when clicked
		private void TreeView_NodeMouseClick(object? sender, TreeNodeMouseClickEventArgs e)
		{
			// Selects the node under the mouse for any button, so a right click picks the node
			// before the context menu opens.
			if (treeView!.SelectedNode != e.Node)
			{
				treeView.SelectedNode = e.Node;
			}
		}

		/// <summary>
		/// Double click opens the editor; the designer sets DoubleClickExpand to false, so a double
		/// click does not also expand or collapse the node.
		/// </summary>
		private void TreeView_NodeMouseDoubleClick(object? sender, TreeNodeMouseClickEventArgs e)
		{
			if (treeView!.SelectedNode != null)
			{
				EditNode(treeView.SelectedNode);
			}
		}

		#endregion

		#region Drag and Drop

		/// <summary>
		/// The tree view has already moved the node; this makes the XML match.
		/// </summary>
		private void TreeView_NodeMoved(object? sender, NodeMovedEventArgs e)
		{
			MoveElementToMatchNode(e.Node);
		}

		#endregion

		#region Create Elements

		/// <summary>
		/// Creates an unattached "p" element in the file's own document, so it can be appended
		/// there later without importing.
		/// </summary>
		private XmlElement CreateValueElement(string key)
		{
			if (_pc.File == null)
				throw new InitializationException("File");

			XmlElement valueElement = _pc.File.DocumentElement!.OwnerDocument.CreateElement("p");
			valueElement.SetAttribute("k", key);
			return valueElement;
		}

		#endregion

		#region Controls

		/// <summary>
		/// Add is always enabled, because with no selection new items go to the root level.
		/// </summary>
		private void EnableControls()
		{
			TreeNode? node = treeView!.SelectedNode;

			bool nodeSelected = node != null;

			toolStripButtonAdd!.Enabled = true;

			toolStripButtonEdit!.Enabled = nodeSelected;

			toolStripButtonMoveLeft!.Enabled = nodeSelected && NodeCanMoveLeft(node!);
			toolStripButtonMoveRight!.Enabled = nodeSelected && NodeCanMoveRight(node!);
			toolStripButtonMoveUp!.Enabled = nodeSelected && NodeCanMoveUp(node!);
			toolStripButtonMoveDown!.Enabled = nodeSelected && NodeCanMoveDown(node!);

			toolStripButtonDelete!.Enabled = nodeSelected && NodeIsDeletable(node!);
		}

		#endregion

		#region Explain

		private void ExplainClick(object? sender, EventArgs e)
		{
			if (treeValueElement == null)
				return;

			ArgumentNullException.ThrowIfNull(_pc, nameof(_pc));
			ArgumentNullException.ThrowIfNull(_pd, nameof(_pd));

			// The explanation covers the whole tree value, not just the selected item, and is
			// shown read-only.
			string explanation = explainHandler!.Explain(_pc, _pd, treeValueElement);
			using (FormPropertyEditorText form = new FormPropertyEditorText()
			{
				ReadOnly = true,
				Text = _pd.Name,
				TextValue = explanation
			})
			{
				form.Initialize(_pc, _pd);
				form.ShowDialog(this.GetOwnerForm()!);
			}
		}

		#endregion

		#region Refresh User Interface

		/// <summary>
		/// Called from the constructor; calling it again is harmless, because the Add menu is
		/// cleared before it is rebuilt.
		/// </summary>
		public override void RefreshUserInterface()
		{
			SetLabelText(label!, _pd.Name);
			AddGroupsToAddMenu();
			SetToolStripButtonToolTips();
		}

		private void SetToolStripButtonToolTips()
		{
			toolStripButtonAdd!.ToolTipText = GetPropertyName("ui.items-add");
			toolStripButtonEdit!.ToolTipText = GetPropertyName("ui.items-edit");
			toolStripButtonMoveLeft!.ToolTipText = GetPropertyName("ui.items-move-left");
			toolStripButtonMoveRight!.ToolTipText = GetPropertyName("ui.items-move-right");
			toolStripButtonMoveUp!.ToolTipText = GetPropertyName("ui.items-move-up");
			toolStripButtonMoveDown!.ToolTipText = GetPropertyName("ui.items-move-down");
			toolStripButtonDelete!.ToolTipText = GetPropertyName("ui.items-delete");
		}

		#endregion

		#region Paste Item

		/// <summary>
		/// Pastes the first "p" element under the given document's root element into the same
		/// container AddItem would choose, without showing a dialog. It does nothing if the tree
		/// has no value element or no such "p" element is found.
		/// </summary>
		public void PasteItem(XmlDocument item)
		{
			if (treeValueElement == null || item.DocumentElement == null)
				return;

			if (_pc.File == null)
				throw new InitializationException("File");

			XmlElement? pasteElement = item.DocumentElement.SelectSingleElement("p");
			if (pasteElement == null)
				return;

			TreeNode? containerNode = GetContainerNode(treeView!.SelectedNode);
			XmlElement? containerValueElement = GetValueElementFromNode(containerNode);
			if (containerValueElement == null)
				containerValueElement = treeValueElement;

			// A node from another XmlDocument cannot be appended directly, so it is imported
			// deeply into the file's document first.
			pasteElement = (XmlElement)containerValueElement.OwnerDocument.ImportNode((XmlNode)pasteElement, true);

			containerNode?.Expand();
			treeView.SelectedNode = AddItemToTree(containerNode, pasteElement, 0);
			containerValueElement.AppendChild(pasteElement);

			if (log.IsDebugEnabled)
				log.Debug("Pasted {0}", pasteElement.GetAttributeValue("k", ""));

			// Only the file's Changed flag is set here; DoPropertyValueChanged is not called on
			// paste.
			_pc.File.Changed = true;
			EnableControls();
		}
		#endregion

		#region Constants

		/// <summary>
		/// Value key that holds each item's checkbox state as "1" or "0".
		/// </summary>
		private const string kKeyItemEnabled = "item.enabled";
		private const string kOperationAdd = "add";
		private const string kOperationEdit = "edit";
		/// <summary>
		/// Element attribute set to "1" on items added or edited while change tracking is on.
		/// </summary>
		private const string kChangedAttribute = "c";

		private static readonly ILogger log = LogManager.GetLogger(MethodInfo.GetCurrentMethod()!);

		#endregion

		#region Fields

		/// <summary>
		/// The tree's root value element; root nodes map to its children, and it is the fallback
		/// container for add, paste and move.
		/// </summary>
		private readonly XmlElement? treeValueElement;
		private readonly bool showCheckboxes;
		private readonly bool showIcons;
		private readonly bool trackChanges;
		private readonly Font fontBold;
		private readonly PropertyDefinitionTree propertyDefinitionTree;
		private readonly IExplainHandler? explainHandler;

		#endregion

		#region Dispose

		/// <summary> clean up any resources being used. </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			// Removes the static Options.Changed handler so the disposed control is not kept alive
			// or called again, then disposes the bold font and the renderer that the constructor
			// created.
			if (disposing)
			{
				Options.Changed -= FlatCake_Changed!;

#pragma warning disable CA1416 // This call site is reachable on all platforms. 'Font' is unsupported on: 'ios', 'maccatalyst', 'tvos'
				fontBold.Dispose();
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'Font' is unsupported on: 'ios', 'maccatalyst', 'tvos'

				if (toolStrip1!.Renderer is IDisposable disposableRenderer)
					disposableRenderer.Dispose();
			}

			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code

		private IContainer? components = null;
		private Panel? panel;
		private FlatTreeView? treeView;
		private ToolStrip? toolStrip1;
		private ToolStripDropDownButton? toolStripButtonAdd;
		private ToolStripButton? toolStripButtonEdit;
		private ToolStripSeparator? toolStripSeparator1;
		private ToolStripButton? toolStripButtonMoveLeft;
		private ToolStripButton? toolStripButtonMoveRight;
		private ToolStripButton? toolStripButtonMoveUp;
		private ToolStripButton? toolStripButtonMoveDown;
		private ToolStripSeparator? toolStripSeparator2;
		private ToolStripButton? toolStripButtonDelete;
		private FlatLabel? label;

		/// <summary>
		/// Designer layout: a 150-wide label on the left, the tree at x 150, and the tool strip at
		/// y 175 below it. For trees that are not list definitions, the constructor moves the tree
		/// and tool strip to the left edge.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(PropertyControlTree));
			panel = new Panel();
			label = new FlatLabel();
			toolStrip1 = new ToolStrip();
			toolStripButtonAdd = new ToolStripDropDownButton();
			toolStripButtonEdit = new ToolStripButton();
			toolStripSeparator1 = new ToolStripSeparator();
			toolStripButtonMoveLeft = new ToolStripButton();
			toolStripButtonMoveRight = new ToolStripButton();
			toolStripButtonMoveUp = new ToolStripButton();
			toolStripButtonMoveDown = new ToolStripButton();
			toolStripSeparator2 = new ToolStripSeparator();
			toolStripButtonDelete = new ToolStripButton();
			treeView = new FlatTreeView();
			panel.SuspendLayout();
			toolStrip1.SuspendLayout();
			SuspendLayout();
			// 
			// panel
			// 
			panel.Controls.Add(label);
			panel.Controls.Add(toolStrip1);
			panel.Controls.Add(treeView);
			panel.Dock = DockStyle.Fill;
			panel.Location = new Point(0, 0);
			panel.Margin = new Padding(0);
			panel.Name = "panel";
			panel.Size = new Size(400, 200);
			panel.TabIndex = 2;
			panel.TabStop = true;
			// 
			// label
			// 
			label.AutoSize = true;
			label.Location = new Point(0, 0);
			label.Margin = new Padding(0);
			label.MaximumSize = new Size(150, 0);
			label.MinimumSize = new Size(150, 21);
			label.Name = "label";
			label.Size = new Size(150, 21);
			label.TabIndex = 0;
			label.Text = "";
			label.TextAlign = ContentAlignment.TopRight;
			// 
			// toolStrip1
			// 
			toolStrip1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			toolStrip1.CanOverflow = false;
			toolStrip1.Dock = DockStyle.None;
			toolStrip1.GripMargin = new Padding(0);
			toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
			toolStrip1.Items.AddRange(new ToolStripItem[] { toolStripButtonAdd, toolStripButtonEdit, toolStripSeparator1, toolStripButtonMoveLeft, toolStripButtonMoveRight, toolStripButtonMoveUp, toolStripButtonMoveDown, toolStripSeparator2, toolStripButtonDelete });
			toolStrip1.Location = new Point(150, 175);
			toolStrip1.Name = "toolStrip1";
			toolStrip1.Padding = new Padding(0);
			toolStrip1.ShowItemToolTips = false;
			toolStrip1.Size = new Size(181, 25);
			toolStrip1.TabIndex = 2;
			toolStrip1.TabStop = true;
			toolStrip1.Text = "toolStrip1";
			// 
			// toolStripButtonAdd
			// 
			toolStripButtonAdd.DisplayStyle = ToolStripItemDisplayStyle.Image;
			toolStripButtonAdd.Image = (Image)resources.GetObject("toolStripButtonAdd.Image");
			toolStripButtonAdd.ImageTransparentColor = Color.Magenta;
			toolStripButtonAdd.Name = "toolStripButtonAdd";
			toolStripButtonAdd.Size = new Size(29, 22);
			toolStripButtonAdd.Text = "toolStripDropDownButton1";
			// 
			// toolStripButtonEdit
			// 
			toolStripButtonEdit.DisplayStyle = ToolStripItemDisplayStyle.Image;
			toolStripButtonEdit.Image = (Image)resources.GetObject("toolStripButtonEdit.Image");
			toolStripButtonEdit.ImageTransparentColor = Color.Magenta;
			toolStripButtonEdit.Name = "toolStripButtonEdit";
			toolStripButtonEdit.Size = new Size(23, 22);
			toolStripButtonEdit.Text = "toolStripButton1";
			toolStripButtonEdit.Click += EditButton_Click;
			// 
			// toolStripSeparator1
			// 
			toolStripSeparator1.Name = "toolStripSeparator1";
			toolStripSeparator1.Size = new Size(6, 25);
			// 
			// toolStripButtonMoveLeft
			// 
			toolStripButtonMoveLeft.DisplayStyle = ToolStripItemDisplayStyle.Image;
			toolStripButtonMoveLeft.Image = (Image)resources.GetObject("toolStripButtonMoveLeft.Image");
			toolStripButtonMoveLeft.ImageTransparentColor = Color.Magenta;
			toolStripButtonMoveLeft.Name = "toolStripButtonMoveLeft";
			toolStripButtonMoveLeft.Size = new Size(23, 22);
			toolStripButtonMoveLeft.Text = "toolStripButton1";
			toolStripButtonMoveLeft.Click += MoveLeft_Click;
			// 
			// toolStripButtonMoveRight
			// 
			toolStripButtonMoveRight.DisplayStyle = ToolStripItemDisplayStyle.Image;
			toolStripButtonMoveRight.Image = (Image)resources.GetObject("toolStripButtonMoveRight.Image");
			toolStripButtonMoveRight.ImageTransparentColor = Color.Magenta;
			toolStripButtonMoveRight.Name = "toolStripButtonMoveRight";
			toolStripButtonMoveRight.Size = new Size(23, 22);
			toolStripButtonMoveRight.Text = "toolStripButton1";
			toolStripButtonMoveRight.Click += MoveRight_Click;
			// 
			// toolStripButtonMoveUp
			// 
			toolStripButtonMoveUp.DisplayStyle = ToolStripItemDisplayStyle.Image;
			toolStripButtonMoveUp.Image = (Image)resources.GetObject("toolStripButtonMoveUp.Image");
			toolStripButtonMoveUp.ImageTransparentColor = Color.Magenta;
			toolStripButtonMoveUp.Name = "toolStripButtonMoveUp";
			toolStripButtonMoveUp.Size = new Size(23, 22);
			toolStripButtonMoveUp.Text = "toolStripButton1";
			toolStripButtonMoveUp.Click += MoveUp_Click;
			// 
			// toolStripButtonMoveDown
			// 
			toolStripButtonMoveDown.DisplayStyle = ToolStripItemDisplayStyle.Image;
			toolStripButtonMoveDown.Image = (Image)resources.GetObject("toolStripButtonMoveDown.Image");
			toolStripButtonMoveDown.ImageTransparentColor = Color.Magenta;
			toolStripButtonMoveDown.Name = "toolStripButtonMoveDown";
			toolStripButtonMoveDown.Size = new Size(23, 22);
			toolStripButtonMoveDown.Text = "toolStripButton1";
			toolStripButtonMoveDown.Click += MoveDown_Click;
			// 
			// toolStripSeparator2
			// 
			toolStripSeparator2.Name = "toolStripSeparator2";
			toolStripSeparator2.Size = new Size(6, 25);
			// 
			// toolStripButtonDelete
			// 
			toolStripButtonDelete.DisplayStyle = ToolStripItemDisplayStyle.Image;
			toolStripButtonDelete.Image = (Image)resources.GetObject("toolStripButtonDelete.Image");
			toolStripButtonDelete.ImageTransparentColor = Color.Magenta;
			toolStripButtonDelete.Name = "toolStripButtonDelete";
			toolStripButtonDelete.Size = new Size(23, 22);
			toolStripButtonDelete.Text = "toolStripButton1";
			toolStripButtonDelete.Click += DeleteButton_Click;
			// 
			// treeView
			// 
			treeView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			treeView.Arrange = true;
			treeView.BackColor = Color.FromArgb(248, 248, 248);
			treeView.CheckBoxes = true;
			treeView.DoubleClickExpand = false;
			treeView.Font = new Font("Segoe UI", 11F);
			treeView.ForeColor = Color.FromArgb(51, 51, 51);
			treeView.ImageIndex = -1;
			treeView.ImageKey = "";
			treeView.ImageList = null;
			treeView.ItemHeight = 22;
			treeView.Location = new Point(150, 0);
			treeView.Margin = new Padding(0);
			treeView.Name = "treeView";
			treeView.Padding = new Padding(1);
			treeView.SelectedImageIndex = -1;
			treeView.SelectedImageKey = "";
			treeView.SelectedNode = null;
			treeView.ShowNodeToolTips = true;
			treeView.Size = new Size(250, 170);
			treeView.TabIndex = 1;
			treeView.TopNode = null;
			treeView.TreeViewNodeSorter = (IComparer?)null;
			treeView.AfterCheck += TreeView_AfterCheck;
			treeView.AfterCollapse += TreeView_AfterCollapse;
			treeView.AfterExpand += TreeView_AfterExpand;
			treeView.AfterSelect += TreeView_AfterSelect;
			treeView.AllowDropNode += TreeView_AllowDropNode;
			treeView.NodeMouseClick += TreeView_NodeMouseClick;
			treeView.NodeMouseDoubleClick += TreeView_NodeMouseDoubleClick;
			treeView.NodeMoved += TreeView_NodeMoved;
			treeView.MouseClick += TreeView_MouseClick;
			treeView.MouseDown += TreeView_MouseDown;
			// 
			// PropertyControlTree
			// 
			AutoScaleMode = AutoScaleMode.None;
			Controls.Add(panel);
			Margin = new Padding(0);
			MinimumSize = new Size(375, 200);
			Name = "PropertyControlTree";
			Size = new Size(400, 200);
			panel.ResumeLayout(false);
			panel.PerformLayout();
			toolStrip1.ResumeLayout(false);
			toolStrip1.PerformLayout();
			ResumeLayout(false);
		}

		#endregion
	}
}
