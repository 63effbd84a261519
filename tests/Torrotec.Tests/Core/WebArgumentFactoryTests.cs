/*
 * Checks WebArgumentFactory against StartArguments. GetValues copies name-value pairs into
 * properties marked WebArgument or WebArgumentReadOnly. GenerateSilverlightArgumentList writes the
 * marked, writable properties that hold values back out as a comma-separated name=value list.
 */
using System;
using System.Collections.Generic;
using ValvaVel.Silverlight.Core;
using Xunit;

namespace Torrotec.Tests.Core
{
    public class WebArgumentFactoryTests
    {
        public enum Mode { Normal, Kiosk }

        public class StartArguments
        {
            [WebArgument, WebArgumentRequired]
            public string Id { get; set; }

            [WebArgument]
            public int? PlayFrom { get; set; }

            [WebArgument]
            public bool AutoStart { get; set; }

            [WebArgument]
            public Mode Mode { get; set; }

            [WebArgumentReadOnly]
            public string Manifest { get; set; }

            /// <summary>
            /// Unmarked, so neither direction touches it.
            /// </summary>
            public string NotAnArgument { get; set; }
        }

        [Fact]
        public void GetValues_FillsMarkedPropertiesByNameIgnoringCaseAndConvertsTheirTypes()
        {
            var parameters = new Dictionary<string, string>
            {
                { "ID", "42" }, { "playfrom", "1500" }, { "AutoStart", "true" }, { "mode", "kiosk" },
                { "Manifest", "m.xml" }, { "NotAnArgument", "x" }
            };
            var arguments = new StartArguments();

            WebArgumentFactory.GetValues(parameters, arguments);

            Assert.Equal("42", arguments.Id);
            Assert.Equal(1500, arguments.PlayFrom);
            Assert.True(arguments.AutoStart);
            Assert.Equal(Mode.Kiosk, arguments.Mode);
            Assert.Equal("m.xml", arguments.Manifest);
            Assert.Null(arguments.NotAnArgument);
        }

        [Fact]
        public void GetValues_ThrowsWhenARequiredArgumentIsMissing()
        {
            var parameters = new Dictionary<string, string> { { "AutoStart", "false" } };

            // Id carries WebArgumentRequired and is absent from the parameters.
            Assert.Throws<ArgumentNullException>(() => WebArgumentFactory.GetValues(parameters, new StartArguments()));
        }

        [Fact]
        public void GenerateSilverlightArgumentList_WritesOnlyWritableArgumentsThatHaveValues()
        {
            var arguments = new StartArguments { Id = "7", AutoStart = true, Manifest = "m.xml", NotAnArgument = "x" };

            string list = WebArgumentFactory.GenerateSilverlightArgumentList(arguments);

            // PlayFrom is null and left out, Manifest is read-only and NotAnArgument is unmarked;
            // Mode keeps its default Normal and is written, and the bool is written as True.
            Assert.Equal("Id=7,AutoStart=True,Mode=Normal", list);
        }
    }
}
