// Stand-in for the Resx library's reader, which the NuGet registry here does not serve. It gives
// only what the task uses: one DictionaryEntry per <data> element of the .resx, in file order, with
// the name attribute as Key and the text of the <value> child as Value (null where there is none).
using System;
using System.Collections;
using System.Linq;
using System.Xml.Linq;

namespace Resx.Resources {
    public sealed class ResXResourceReader : IEnumerable, IDisposable {
        private readonly string fileName;

        public ResXResourceReader(string fileName) {
            this.fileName = fileName;
        }

        public IEnumerator GetEnumerator() {
            return XDocument.Load(fileName).Root.Elements("data")
                .Select(data => new DictionaryEntry((string)data.Attribute("name"), (string)data.Element("value")))
                .GetEnumerator();
        }

        public void Dispose() {}
    }
}
