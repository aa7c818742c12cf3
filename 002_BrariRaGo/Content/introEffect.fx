// introEffect: the spinning logo of the intro, fading out over the background colour.
// (Placeholder written for the port. On DesktopGL, stubs/ContentTools' PlainEffectProcessor
// keeps these parameters and draws with one plain shader instead of the functions below.)

float4x4 Projection;
float4x4 View;
float4 backgroundColor = float4(1, 1, 1, 1);
float4x4 World;
texture tex;
float alpha = 1;

sampler TexSampler = sampler_state
{
    Texture = <tex>;
    MinFilter = Linear;
    MagFilter = Linear;
    AddressU = Clamp;
    AddressV = Clamp;
};

struct VertexOutput
{
    float4 Position : POSITION0;
    float2 TexCoord : TEXCOORD0;
};

VertexOutput IntroVS(float4 position : POSITION0, float2 texCoord : TEXCOORD0)
{
    VertexOutput output;
    output.Position = mul(mul(mul(position, World), View), Projection);
    output.TexCoord = texCoord;
    return output;
}

float4 IntroPS(VertexOutput input) : COLOR0
{
    float4 color = tex2D(TexSampler, input.TexCoord);
    return lerp(backgroundColor, color, color.a * alpha);
}

technique Intro
{
    pass Pass0
    {
        VertexShader = compile vs_2_0 IntroVS();
        PixelShader = compile ps_2_0 IntroPS();
    }
}
