/*
 * Extends GoView into a diagram editing view whose constructor sets link, port and grid defaults,
 * and whose public methods act on the current selection or on the view's scale and position. The
 * size-matching methods copy the primary selection's width, height or size onto the other selected
 * non-link objects inside one transaction. The zoom methods change DocScale and mark the view as
 * normal, while ToggleSavedView swaps between a fit-to-contents view and a saved position and
 * scale, with showingNormalView as the shared state. CreateLinksFromSelection links the primary
 * node's bottom port to the top port of each other selected node.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml.Serialization;
using App.Confirmation;
using App.Main;
using Manuscript2;
using drareZo;
using l;
using ixnera;

namespace Diagrams
{
    // 自定义的GoView.
    internal sealed class DiagramView : GoView
    {
        private GoObject currentObject;
        /// <summary>
        /// True while the view shows the user's own position and scale, and false after
        /// ToggleSavedView has fitted the document; every zoom method sets it back to true.
        /// </summary>
        private bool showingNormalView;
        /// <summary>
        /// Position and scale saved by ToggleSavedView before fitting and restored on the next
        /// toggle; a scale of 1 means 100%.
        /// </summary>
        private PointF savedPosition;
        private float savedScale;

        public DiagramView()
        {
            this.currentObject = null;
            this.showingNormalView = true;
            this.savedPosition = new PointF();
            this.savedScale = 1F;

            // 缺省的连线时创建类型;
            this.NewLinkClass = typeof(GoLabeledLink);
            PortGravity = 30f;

            // 减小栅格增量;
            GridCellSize = new SizeF(5, 10);
            // 到栅格点;
            GridSnapDrag = SnapMode.Cell;

            (FindMouseTool(typeof(GoToolLinkingNew)) as GoToolLinkingNew).Orthogonal = true;
        }

        /// <summary>
        /// The view needs a parent Form before this call, because UpdateWindowTitle sets no title
        /// otherwise.
        /// </summary>
        public void InitializeView()
        {
            UpdateWindowTitle();
            AppHelper.AttachView(MainForm.App, this);
            AppHelper.AttachView(this, MainForm.App);
        }

        // 设置标题
        public void UpdateWindowTitle()
        {
            // Does nothing when the view's direct parent is not a Form.
            Form form1 = Parent as Form;
            if (form1 != null)
            {
                // The title is the document location, then the read-only marker, then an asterisk
                // for unsaved changes, so a modified read-only document gets the location, the
                // marker and a trailing '*'.
                string str = Doc.Location;
                if (Doc.IsReadOnly)
                    str += " [只读文档]";
                if (Doc.IsModified)
                    str += "*";
                form1.Text = str;
            }
        }

        // 相同宽度
        public void MatchSelectionWidth()
        {
            // The primary selection supplies the reference width; if there is none or it is a
            // link, nothing is resized and a message box is shown.
            GoObject goObject = Selection.Primary;
            // 设置相同宽度.
            if (goObject != null && !(goObject is IGoLink))
            {
                StartTransaction();
                // The width is read from the SelectionObject, and each selected item's
                // SelectionObject is resized the same way; links among the selection are skipped.
                float width = goObject.SelectionObject.Width;
                GoCollectionEnumerator enumerator = Selection.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    GoObject current = enumerator.Current;
                    GoObject selectionObject = current.SelectionObject;
                    if (!(selectionObject is IGoLink))
                        selectionObject.Width = width;
                }
                // Closes the transaction opened above, so all the resizes are grouped under this
                // name.
                FinishTransaction("相同宽度");
            }
            else
                MessageBox.Show("尺寸改变失败：选择节点为空或者为连线。");
        }

        // 相同高度
        public void MatchSelectionHeight()
        {
            GoObject goObject = Selection.Primary;
            // 设置相同高度.
            if (goObject != null && !(goObject is IGoLink))
            {
                StartTransaction();
                // Only the height is copied; each object keeps its own width.
                float height = goObject.SelectionObject.Height;
                GoCollectionEnumerator enumerator = Selection.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    GoObject current = enumerator.Current;
                    GoObject selectionObject = current.SelectionObject;
                    if (!(selectionObject is IGoLink))
                        selectionObject.Height = height;
                }
                FinishTransaction("相同高度");
            }
            else
                MessageBox.Show("尺寸改变失败：选择节点为空或者为连线。");
        }

        // 相同尺寸
        public void MatchSelectionSize()
        {
            GoObject goObject = Selection.Primary;
            // 设置相同尺寸.
            if (goObject != null && !(goObject is IGoLink))
            {
                StartTransaction();
                // Width and height are copied together, so each selected non-link object ends up
                // the same size as the primary one.
                SizeF size = goObject.SelectionObject.Size;
                GoCollectionEnumerator enumerator = Selection.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    GoObject current = enumerator.Current;
                    GoObject selectionObject = current.SelectionObject;
                    if (!(selectionObject is IGoLink))
                        selectionObject.Size = size;
                }
                FinishTransaction("相同尺寸");
            }
            else
                MessageBox.Show("尺寸改变失败：选择节点为空或者为连线。");
        }

        // 放大;
        public void ZoomIn()
        {
            // A manual zoom leaves the fitted view, so the next ToggleSavedView saves the current
            // state instead of restoring an old one.
            showingNormalView = true;
            // Divides by 0.9 and rounds to two decimals, e.g. 1.00 becomes 1.11, and grows by
            // at least 0.01, so 0.04 becomes 0.05.
            DocScale = (float)Math.Max(Math.Round((double)(DocScale / 0.9f * 100f)) / 100d, DocScale + 0.01d);
        }

        // 缩小;
        public void ZoomOut()
        {
            showingNormalView = true;
            // Multiplies by 0.9 and rounds to two decimals, so 1.00 becomes 0.90 and 0.90 becomes
            // 0.81; there is no minimum step here, so at 0.01 the product 0.9 rounds back to 1 and
            // the scale stays at 0.01.
            DocScale = (float)(Math.Round((double)(DocScale * 0.9f * 100f)) / 100d);
        }

        // 跳转到原始比例;
        public void ResetZoom()
        {
            showingNormalView = true;
            //1为100%,500%是5,50%是0.5,这就是倍数;
            DocScale = 1f;
        }

        // 交换视野
        public void ToggleSavedView()
        {
            // From the normal view, the position and scale are saved and the whole document is
            // fitted; from the fitted view, the saved values are restored.
            if (showingNormalView)
            {
                savedPosition = DocPosition;
                savedScale = DocScale;
                RescaleToFit();
            }
            else
            {
                DocPosition = savedPosition;
                DocScale = savedScale;
            }
            // Flipped after either branch, so successive calls alternate between fitting and
            // restoring.
            showingNormalView = !showingNormalView;
        }

        public void CreateLinksFromSelection()
        {
            // Only a Class_daGang_GraphNode as primary selection can be the source; otherwise the
            // method returns without a message.
            Class_daGang_GraphNode source = Selection.Primary as Class_daGang_GraphNode;
            if (source == null)
                return;
            // Every new link starts at the source's bottom port, which is read through the
            // GoTextNode cast, so a source without one is rejected before any transaction starts.
            if (((GoTextNode)source).BottomPort == null)
            {
                MessageBox.Show(this, "不能创建源于此节点的连接", "错误", MessageBoxButtons.OK);
                return;
            }

            StartTransaction();
            GoCollectionEnumerator enumerator = Selection.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Class_daGang_GraphNode target = enumerator.Current as Class_daGang_GraphNode;
                // Skips items that are not nodes, the source itself, and targets for which
                // AppHelper.AreLinked returns true.
                if (target == null || (object)target == (object)source || AppHelper.AreLinked(source, target))
                    continue;

                // A target without a top port shows the error and is skipped, and the loop goes
                // on, so one message can appear for each such target.
                if (target.TopPort == null)
                {
                    MessageBox.Show(this, "不能创建源于此节点的连接", "错误", MessageBoxButtons.OK);
                    continue;
                }

                // CreateLink may return null, and then nothing is added; otherwise the
                // LinkAdapter's GoObject is added to the document and passed to RaiseLinkCreated.
                IGoLink link = CreateLink(((GoTextNode)source).BottomPort, target.TopPort);
                if (link != null)
                {
                    Document.Add(((LinkAdapter)link).GoObject);
                    RaiseLinkCreated(((LinkAdapter)link).GoObject);
                }
            }
            // All links made by one call are closed as a single transaction.
            FinishTransaction("Created relationships among selection");
        }
    }
}
