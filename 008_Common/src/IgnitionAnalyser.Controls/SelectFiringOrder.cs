/*
 * A button whose text shows the current firing order and, when clicked, opens a borderless popup
 * listing the preset firing orders for its cylinder count plus a custom choice. A static table
 * maps each cylinder count to its candidate orders. Setting CylinderCount picks the first
 * candidate for that count. Setting FiringOrder updates the button text and raises
 * FiringOrderChanged. The popup writes the chosen order back through the selector's FiringOrder
 * property and then closes.
 */
using Velbebex.Automotive;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MelnoZa.Common.Properties;
using Velbebex.Common;
namespace IgnitionAnalyser.Controls
{
	public class SelectFiringOrder: Button
	{
		private static readonly FiringOrder[] threeCylinderOrders;
		private static readonly FiringOrder[] fourCylinderOrders;
		private static readonly FiringOrder[] fiveCylinderOrders;
		private static readonly FiringOrder[] sixCylinderOrders;
		private static readonly FiringOrder[] eightCylinderOrders;
		private static readonly FiringOrder[] tenCylinderOrders;
		private static readonly FiringOrder[] twelveCylinderOrders;
		/// <summary>
		/// Indexed directly by cylinder count. Counts with no preset orders (0, 1, 2, 7, 9, 11)
		/// hold null.
		/// </summary>
		private static readonly FiringOrder[][] ordersByCylinderCount;
		private FiringOrder firingOrder;
		private EventHandler firingOrderChanged;
		private int cylinderCount;
		public event EventHandler FiringOrderChanged
		{
			// Lock-free add: rebuilds the combined delegate and retries until no other thread has
			// replaced the field between the read and the CompareExchange.
			add
			{
				EventHandler combined = default;
				EventHandler current = this.firingOrderChanged;
				EventHandler previous;
				do
				{
					previous = current;
					combined = previous + value;
					current = System.Threading.Interlocked.CompareExchange(ref this.firingOrderChanged, combined, previous);
				} while ((object)current != (object)previous);
			}
			remove
			{
				EventHandler combined = default;
				EventHandler current = this.firingOrderChanged;
				EventHandler previous;
				do
				{
					previous = current;
					combined = previous - value;
					current = System.Threading.Interlocked.CompareExchange(ref this.firingOrderChanged, combined, previous);
				} while ((object)current != (object)previous);
			}
		}
		[System.ComponentModel.DesignerSerializationVisibility
		(System.ComponentModel.DesignerSerializationVisibility.Visible)] public
		 int CylinderCount
		{
			get
			{
				return this.cylinderCount;
			}
			set
			{
				if (this.cylinderCount != value)
				{
					this.cylinderCount = value;
					// Values outside 0 to 12 throw IndexOutOfRangeException. A count with no
					// entry, such as 7, yields null, so FiringOrder becomes null and the button
					// text is cleared.
					FiringOrder[] orders = ordersByCylinderCount[this.cylinderCount];
					this.FiringOrder = orders?.FirstOrDefault();
				}
			}
		}
		[System.ComponentModel.DesignerSerializationVisibility
		(System.ComponentModel.DesignerSerializationVisibility.Visible)] public
		 FiringOrder FiringOrder
		{
			get
			{
				return this.firingOrder;
			}
			set
			{
				// Compares references, so assigning the same instance again raises no event.
				if (!ReferenceEquals(this.firingOrder, value))
				{
					this.firingOrder = value;
					OnFiringOrderChanged(this, EventArgs.Empty);
				}
			}
		}
		public override string Text
		{
			get
			{
				return (base.Text);
			}
		}
		public SelectFiringOrder()
		{
			// Sets the field directly, which bypasses the setter, then raises the change itself so
			// the text is filled in. cylinderCount stays 0 here, so clicking throws until
			// CylinderCount is set to a count that has entries.
			this.firingOrder = FiringOrder.InlineFourCylinderOrder;
			OnFiringOrderChanged(this, EventArgs.Empty);
		}
		protected override void OnClick(EventArgs e)
		{
			Point popupLocation = default;
			if (this.firingOrder == null)
			{
				throw new InvalidOperationException("Attempt to click on firing order selector when no firing order is set");
			}
			FiringOrder[] available = ordersByCylinderCount[this.CylinderCount];
			if (available == null)
			{
				throw new InvalidOperationException("Attempt to click on firing order selector when no firing order is set");
			}
			FiringOrder[] orders = available;
			// The start point is the button's bottom-left corner on screen. The popup constructor
			// then subtracts its own height, so the popup's bottom edge lines up with the button's
			// bottom. For example, with two orders, a 30-pixel button and a button top at screen Y
			// 100, the Y becomes 130 and then 130 - 90 = 40.
			popupLocation = base.PointToScreen(new Point(0, 0));
			popupLocation.Y += base.Height;
			using (FiringOrderPopup popup = new FiringOrderPopup(this, popupLocation, base.Size, orders, this.firingOrder))
			{
				popup.ShowDialog(this);
			}
		}
		protected virtual void OnFiringOrderChanged(object sender, EventArgs args)
		{
			// Any exception from setting the text or from a handler is discarded and never reaches
			// the setter or the constructor.
			try
			{
				base.Text = this.firingOrder?.ToString();
				EventHandler handler = this.firingOrderChanged;
				if (handler == null)
				{
					return;
				}
				handler(sender, args);
			}
			catch (Exception)
			{
			}
		}
		static SelectFiringOrder()
		{
			threeCylinderOrders = new FiringOrder[]{ FiringOrder.InlineThreeCylinderOrder, FiringOrder.ThreeCylinderAltOrder };
			fourCylinderOrders = new FiringOrder[]{ FiringOrder.InlineFourCylinderOrder, FiringOrder.FlatFourCylinderOrder };
			fiveCylinderOrders = new FiringOrder[]{ FiringOrder.InlineFiveCylinderOrder};
			sixCylinderOrders = new FiringOrder[]{ FiringOrder.InlineSixCylinderOrder, FiringOrder.VSixCylinderOrder };
			eightCylinderOrders = new FiringOrder[]{ FiringOrder.VEightCylinderOrder, FiringOrder.InlineEightCylinderOrder };
			tenCylinderOrders = new FiringOrder[]{ FiringOrder.VTenCylinderOrderA, FiringOrder.VTenCylinderOrderB };
			twelveCylinderOrders = new FiringOrder[]{ FiringOrder.V12CylinderOrder};
			// Size 13 so that index 12 is valid.
			ordersByCylinderCount = new FiringOrder[13][];
			ordersByCylinderCount[3] = threeCylinderOrders;
			ordersByCylinderCount[4] = fourCylinderOrders;
			ordersByCylinderCount[5] = fiveCylinderOrders;
			ordersByCylinderCount[6] = sixCylinderOrders;
			ordersByCylinderCount[8] = eightCylinderOrders;
			ordersByCylinderCount[10] = tenCylinderOrders;
			ordersByCylinderCount[12] = twelveCylinderOrders;
		}
	}
	internal sealed class FiringOrderPopup: Form
	{
		private readonly SelectFiringOrder selector;
		private readonly Button customButton;
		private readonly Button[] orderButtons;
		private readonly FiringOrder[] firingOrders;
		private FiringOrder customFiringOrder;
		private Size popupSize;
		private bool closeOnDeactivate;
		private System.ComponentModel.IContainer components;
		public FiringOrderPopup(SelectFiringOrder owner, Point location, Size buttonSize, FiringOrder[] orders, FiringOrder selected)
		{
			int index = default;
			this.closeOnDeactivate = true;
			InitializeComponent();
			this.selector = owner;
			this.firingOrders = orders;
			// One button-sized row for each preset order, plus one row for the custom button.
			this.popupSize = new Size(buttonSize.Width, (orders.Length + 1) * buttonSize.Height);
			location.Y -= this.popupSize.Height;
			this.Location = location;
			this.SuspendLayout();
			this.orderButtons = new Button[orders.Length];
			for (index = 0; index < orders.Length; index++)
			{
				orderButtons[index] = new Button
				{
					Name = $"Firing Order {index}",
					Location = new Point(0, index * buttonSize.Height),
					Size = buttonSize,
					TabIndex = index,
					Text = orders[index].ToString(),
					UseVisualStyleBackColor = true
				};
				orderButtons[index].Click += new EventHandler(OrderButton_Click);
				base.Controls.Add(orderButtons[index]);
				orderButtons[index].BackColor = Color.FromKnownColor(KnownColor.Control);
				if (ReferenceEquals(orders[index], selected))
				{
					// Gives initial focus to the button for the currently selected order.
					orderButtons[index].Focus();
				}
			}
			customButton = new Button
			{
				Name = Resources.Caption_Custom,
				Location = new Point(0, orders.Length * buttonSize.Height),
				Size = buttonSize,
				TabIndex = orders.Length,
				Text = Resources.Caption_Custom,
				UseVisualStyleBackColor = true
			};
			customButton.Click += new EventHandler(CustomButton_Click);
			base.Controls.Add(customButton);
			customButton.BackColor = Color.FromKnownColor(KnownColor.Control);
			this.ResumeLayout(false);
		}
		protected override void OnClientSizeChanged(EventArgs e)
		{
			base.OnClientSizeChanged(e);
			// Snaps any client size change back to popupSize, so the popup stays exactly one
			// button wide and one row taller than the number of presets.
			if (base.ClientSize != popupSize)
			{
				base.ClientSize = popupSize;
			}
		}
		protected override void OnDeactivate(EventArgs e)
		{
			// Clicking outside the popup closes it. This is suspended while the custom dialog is
			// open, because that dialog also takes activation away from the popup.
			if (closeOnDeactivate)
			{
				base.Close();
			}
		}
		private void OrderButton_Click(object sender, EventArgs e)
		{
			Button button = sender as Button;
			if (button != null)
			{
				// Setting the property updates the selector's text and raises FiringOrderChanged
				// when the instance differs.
				selector.FiringOrder = firingOrders[button.TabIndex];
				base.Close();
			}
		}
		private void CustomButton_Click(object sender, EventArgs e)
		{
			closeOnDeactivate = false;
			// The dialog receives the current cylinder count and the last custom order from this
			// popup instance.
			using (AltaVan1.CustomFiringOrdersForm dialog = new AltaVan1.CustomFiringOrdersForm(selector.CylinderCount, customFiringOrder))
			{
				if (dialog.ShowDialog(selector) == DialogResult.OK)
				{
					// The result is stored both on the selector and in customFiringOrder. Whatever
					// the dialog result, closing on deactivation is restored and the popup closes.
					selector.FiringOrder = customFiringOrder = dialog.GetFiringOrder();
				}
				closeOnDeactivate = true;
				base.Close();
			}
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				customButton.Dispose();
				components?.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// A manual start position lets the Location assigned in the constructor take effect, and
		/// the missing border and taskbar entry make the form act as a drop-down.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.ClientSize = new Size(260, 262);
			this.FormBorderStyle = FormBorderStyle.None;
			this.Name = "SelectFiringOrder-Popup";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.ResumeLayout(false);
		}
	}
}
