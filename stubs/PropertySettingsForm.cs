// Stand-in for the settings dialog of the Resto.Integration library, which can't be had.
using System.Drawing;
using System.Windows.Forms;

namespace Resto.Integration
{
	/// <summary>
	/// Edits the given object in a PropertyGrid, whose attributes give the categories and captions.
	/// </summary>
	public class PropertySettingsForm : Form
	{
		private readonly PropertyGrid propertyGrid;

		public object SelectedObject => propertyGrid.SelectedObject;

		public PropertySettingsForm(object settings)
		{
			propertyGrid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = settings };
			var buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK };
			var buttonCancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel };
			var panelButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			panelButtons.Controls.Add(buttonCancel);
			panelButtons.Controls.Add(buttonOk);
			Controls.Add(propertyGrid);
			Controls.Add(panelButtons);
			AcceptButton = buttonOk;
			CancelButton = buttonCancel;
			ClientSize = new Size(450, 400);
			StartPosition = FormStartPosition.CenterParent;
			Text = "Настройки";
		}
	}
}
