/*
 * Contract for rendering a label definition at a given size into bytes plus warnings.
 */
using System.Collections.Generic;
using System.Text;
using Warehouse.Business.Labels;

namespace App.Labels;

public interface ILabelRenderer
{
	(byte[] data, IList<LabelPrintWarning> warnings) Render(LabelDefinition definition, int width, int height, int compressThreshold, Encoding? encoding);
}
