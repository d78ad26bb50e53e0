/*
 * Builds a chain of GTK render nodes through libgtk-4: an outset shadow, wrapped in a shadow node,
 * an opacity node and a debug node. Each node's child handle and stored values are read back. It
 * also compiles a GLShader from source, fills its two uniforms through a ShaderArgsBuilder and
 * reads the packed arguments back by index. gtk_init must run first so the node types exist.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Gsk;
using Xunit;

namespace ValtaTro.Tests.Gsk
{
    // Builds a node tree and shader arguments through the real libgtk-4 and reads them back.
    public class RenderNodeTests
    {
        /// <summary>
        /// Uniforms are numbered in the order they are declared: u_alpha is float uniform 0 and
        /// u_count is int uniform 1, which the later checks rely on.
        /// </summary>
        const string ShaderSource =
            "uniform float u_alpha;\n" +
            "uniform int u_count;\n" +
            "void mainImage(out vec4 fragColor, in vec2 fragCoord, in vec2 resolution, in vec2 uv) {\n" +
            "  fragColor = vec4(u_alpha);\n" +
            "}\n";

        [DllImport("libglib-2.0.so.0")]
        static extern IntPtr g_bytes_new(byte[] data, UIntPtr size);

        // GTK registers the render node types when it starts, as a program does.
        [DllImport("libgtk-4.so.1")]
        static extern void gtk_init();

        [Fact]
        public void NodeTreeAndShaderArgumentsReadBack()
        {
            gtk_init();
            // Only Red and Alpha are set; Green and Blue stay 0.
            var red = new Gdk.RGBA { Red = 1, Alpha = 0.5f };
            var outline = new RoundedRect { Width = 40, Height = 20, TopLeftWidth = 4, TopLeftHeight = 4 };
            // The four numbers come back as Dx 2, Dy 3, Spread 1 and BlurRadius 5, in that order.
            var outset = new OutsetShadowNode(outline, red, 2, 3, 1, 5);
            // The second shadow sets only Dx to -1 and leaves its colour, Dy and Radius at their
            // defaults.
            var shadows = new[] { new Shadow { Color = red, Dx = 1, Dy = 2, Radius = 3 }, new Shadow { Dx = -1 } };
            var shadow = new ShadowNode(outset, shadows);
            var opacity = new OpacityNode(shadow, 0.25f);
            var debug = new DebugNode(opacity, "receipt preview");

            Assert.Equal("receipt preview", debug.Message);
            Assert.Equal(opacity.Handle, debug.Child.Handle);
            Assert.Equal(0.25f, opacity.Opacity);
            Assert.Equal(shadow.Handle, opacity.Child.Handle);
            Assert.Equal(2UL, shadow.NShadows);
            // The array comparison is made element by element, so both shadows must come back in
            // order with every field intact.
            Assert.Equal(shadows, shadow.Shadows);
            Assert.Equal(outset.Handle, shadow.Child.Handle);
            Assert.Equal(red, outset.Color);
            Assert.Equal(outline, outset.Outline);
            Assert.Equal((2f, 3f, 1f, 5f), (outset.Dx, outset.Dy, outset.Spread, outset.BlurRadius));
            // A shadow node with an empty shadow array is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => new ShadowNode(outset, new Shadow[0]));

            byte[] source = Encoding.UTF8.GetBytes(ShaderSource);
#pragma warning disable 612
            // The shader source is passed as UTF-8 bytes wrapped in a GLib.Bytes made from the
            // native GBytes.
            var shader = new GLShader(new GLib.Bytes(g_bytes_new(source, (UIntPtr)source.Length)));
            Assert.Equal(2, shader.NUniforms);
            Assert.Equal("u_count", shader.GetUniformName(1));
            Assert.Equal(GLUniformType.Int, shader.GetUniformType(1));

            // The builder writes values into argument slots by uniform index.
            var builder = new ShaderArgsBuilder(shader, null);
            builder.SetFloat(0, 0.75f);
            builder.SetInt(1, -3);
            // FreeToArgs ends the builder and hands its values back as bytes.
            GLib.Bytes args = builder.FreeToArgs();
            // The builder is gone with its native memory, so its wrapper must not release it again.
            Assert.False(builder.Owned);
            // The packed bytes are read back through the shader, using the same indices as were
            // written.
            Assert.Equal(0.75f, shader.GetArgFloat(args, 0));
            Assert.Equal(-3, shader.GetArgInt(args, 1));
#pragma warning restore 612
        }
    }
}
