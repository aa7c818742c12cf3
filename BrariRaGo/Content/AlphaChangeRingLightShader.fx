// AlphaChangeRingLightShader: the stones while scoring, lit by the ring light around the
// cursor, with an adjustable opacity and optional cross / circle marks.
// (Placeholder written for the port. On DesktopGL, stubs/ContentTools' PlainEffectProcessor
// keeps these parameters and draws with the plain technique below.)

float4x4 World;
float4x4 View;
float4x4 Projection;
float3 LightPosition;
float LightIntensity = 0.005;
float AmbientLight = 0.8;
float LightRadius = 0.12;
float alpha = 1;
bool CrossMark = false;
bool CircleMark = false;
texture Texture;

sampler TextureSampler = sampler_state
{
    Texture = <Texture>;
};

struct VertexOutput
{
    float4 Position : POSITION0;
    float2 TexCoord : TEXCOORD0;
};

VertexOutput PlainVS(float4 position : POSITION0, float2 texCoord : TEXCOORD0)
{
    VertexOutput output;
    output.Position = mul(mul(mul(position, World), View), Projection);
    output.TexCoord = texCoord;
    return output;
}

float4 PlainPS(VertexOutput input) : COLOR0
{
    float4 color = tex2D(TextureSampler, input.TexCoord);
    color.a *= alpha;
    return color;
}

technique Plain
{
    pass Pass0
    {
        VertexShader = compile vs_2_0 PlainVS();
        PixelShader = compile ps_2_0 PlainPS();
    }
}
