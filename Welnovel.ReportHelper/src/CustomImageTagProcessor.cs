using System;
using System.Collections.Generic;
using iTextSharp.text;


namespace Welnovel.ReportHelper
{
	/// <summary>
	/// Image tag processor that embeds base64 data URIs directly; other sources go to the base
	/// processor.
	/// </summary>
	public class CustomImageTagProcessor : iTextSharp.tool.xml.html.Image
	{
		public override IList<IElement> End(iTextSharp.tool.xml.IWorkerContext ctx, iTextSharp.tool.xml.Tag tag, IList<IElement> currentContent) {

			string src;
			// An img with no src, or an empty one, produces no element instead of failing.
			if (!tag.Attributes.TryGetValue("src", out src))
				return new List<IElement>(1);

			if (string.IsNullOrEmpty(src))
				return new List<IElement>(1);
			
			if (!src.StartsWith("data:image/", StringComparison.InvariantCultureIgnoreCase)) {
			 	return base.End(ctx, tag, currentContent);
		    }
			
			// extract the raw base64 data from the <img> tag then decode it and create an iTextSharp Image object
			var base64Data = src.Substring(src.IndexOf(",", StringComparison.Ordinal) + 1);
			var decodedImage = iTextSharp.text.Image.GetInstance(System.Convert.FromBase64String(base64Data));

			// now we will process the image the same way the original image tag processor does
			var list = new List<IElement>();
			var htmlPipelineContext = GetHtmlPipelineContext(ctx);
			// CSS is applied first to the image and then to the chunk that wraps it, so sizing and
			// inline placement both follow the tag styles.
			list.Add(GetCssAppliers().Apply(new Chunk((iTextSharp.text.Image)GetCssAppliers().Apply(decodedImage, tag, htmlPipelineContext), 0, 0, true), tag, htmlPipelineContext));
			
			return list;
		}
	}
}
